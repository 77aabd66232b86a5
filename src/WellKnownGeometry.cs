/*
 * Builds the Well-Known Binary bytes and tagged Well-Known Text for trees of points, line strings,
 * polygons and their multi and collection forms. ToBinary writes a one-byte order flag, a
 * four-byte type code and, for list types, a four-byte count, then appends each child's bytes.
 * ByteLength sums the same layout and is used to presize the byte list. For text,
 * AppendTaggedString writes a type tag and then a body. The multi types call their children's
 * AppendString, which writes the body without a tag, while the collection keeps each child's tag.
 * ToGeometry turns the bytes into an IGeometry through Geometry.Create.
 */
using System.Collections.Generic;
using System.Text;
using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// Base geometry class for WKB parsing
    /// </summary>
    public abstract class WellKnownGeometry
    {
        /// <summary>
        /// Geometry type
        /// </summary>
        public virtual GeometryType Type
        {
            // The base reports type Unknown, length 0 and empty bytes; each subclass overrides
            // these. AppendTaggedString writes nothing here.
            get { return GeometryType.Unknown; }
        }

        /// <summary>
        /// Length in bytes
        /// </summary>
        public virtual int ByteLength
        {
            // Zero here, and the base ToBinary returns an empty array, so an instance of the base
            // contributes no bytes.
            get { return 0; }
        }

        /// <summary>
        /// Returns the geometry in WKB format
        /// </summary>
        /// <returns></returns>
        public virtual byte[] ToBinary()
        {
            return new byte[0];
        }

        /// <summary>
        /// Falls back to the object's type name; every concrete class in this file overrides it
        /// with its tagged text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Converts from an internal WKB geometry to a geometry
        /// </summary>
        /// <returns></returns>
        public IGeometry ToGeometry()
        {
            // Round-trips through the WKB bytes, so the IGeometry it returns reflects whatever
            // ToBinary writes, including the byte-order flag taken from the host.
            return Geometry.Create(this.ToBinary());
        }

        /// <summary>
        /// Subclasses write their type tag and body here; a parent collection calls it so each
        /// child keeps its own tag in the text.
        /// </summary>
        protected internal virtual void AppendTaggedString(StringBuilder sb)
        {
        }
    }

    /// <summary>
    /// Well-Known multi-geometry
    /// </summary>
    public class WellKnownGeometryCollection : WellKnownGeometry
    {
        /// <summary>
        /// The list-taking constructor stores the caller's list itself, not a copy, so later edits
        /// to that list or to Geometries change what is serialised.
        /// </summary>
        private IList<WellKnownGeometry> _geometries;

        public WellKnownGeometryCollection()
        {
            _geometries = new List<WellKnownGeometry>();
        }

        public WellKnownGeometryCollection(IList<WellKnownGeometry> geometries)
        {
            _geometries = geometries;
        }

        public override GeometryType Type
        {
            get { return GeometryType.GeometryCollection; }
        }

        public IList<WellKnownGeometry> Geometries
        {
            get { return _geometries; }
        }

        public override int ByteLength
        {
            get
            {
                int length = 9; //1 byte (byte order) + 4 bytes (type) + 4 bytes (geometry count)
                foreach (WellKnownGeometry g in _geometries)
                {
                    // Children sum their own lengths recursively, so a nested collection counts
                    // its own 9-byte header as well.
                    length += g.ByteLength;
                }
                return length;
            }
        }

        public override byte[] ToBinary()
        {
            // ByteLength only sets the starting capacity; the returned array's length is the
            // number of bytes actually added.
            List<byte> result = new List<byte>(ByteLength);

            // BitConverter.GetBytes writes numbers in the host's byte order, so the flag records
            // that order. A little-endian host writes 1 first, and a reader must honour this flag.
            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            // The type code is cast to uint so it always takes four bytes.
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            result.AddRange(System.BitConverter.GetBytes((uint)_geometries.Count));

            foreach (WellKnownGeometry g in _geometries)
            {
                // Each child is written as a complete WKB geometry with its own order flag and
                // type code, not as bare coordinates.
                result.AddRange(g.ToBinary());
            }

            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Children keep their tags, as in GEOMETRYCOLLECTION (POINT (…),LINESTRING (…)).
        /// </summary>
        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("GEOMETRYCOLLECTION ");

            // An empty list produces "GEOMETRYCOLLECTION EMPTY" with no parentheses.
            if (_geometries.Count == 0)
            {
                sb.Append("EMPTY");
            }
            else
            {
                sb.Append("(");
                // The first child is written before the loop so that commas appear only between
                // children, never before the first or after the last.
                _geometries[0].AppendTaggedString(sb);
                if (_geometries.Count > 1)
                {
                    for (int i = 1; i < _geometries.Count; i++)
                    {
                        sb.Append(",");
                        _geometries[i].AppendTaggedString(sb);
                    }
                }
                sb.Append(")");
            }
        }
    }

    /// <summary>
    /// Well-Known LineString
    /// </summary>
    public class WellKnownLineString : WellKnownGeometry
    {
        /// <summary>
        /// These are raw Point values rather than WellKnownPoint, so each coordinate is written
        /// without a per-point header.
        /// </summary>
        private IList<Point> _points;

        public WellKnownLineString()
        {
            _points = new List<Point>();
        }

        public WellKnownLineString(IList<Point> points)
        {
            _points = points;
        }

        public override GeometryType Type
        {
            get { return GeometryType.LineString; }
        }

        public IList<Point> Points
        {
            get { return _points; }
        }

        public override int ByteLength
        {
            get
            {
                // 1 byte (byte order) + 4 bytes (type) + 4 bytes (point count) + each point's length
                int length = 9;
                // For n points this is 9 plus the sum of each Point.ByteLength.
                foreach (Point p in _points)
                {
                    length += p.ByteLength;
                }
                return length;
            }
        }

        public override byte[] ToBinary()
        {
            List<byte> result = new List<byte>(ByteLength);

            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            // The point count comes right after the type code, and then the points follow back to
            // back.
            result.AddRange(System.BitConverter.GetBytes((uint)_points.Count));
            foreach (Point p in _points)
            {
                // Point.ToBinary supplies only the coordinate bytes, which the count before them
                // lets a reader split.
                result.AddRange(p.ToBinary());
            }
            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("LINESTRING ");
            AppendString(sb);
        }

        /// <summary>
        /// Writes the body without the LINESTRING tag so that WellKnownMultiLineString can nest
        /// lines untagged. For points p0 and p1 it writes "(p0,p1)", and with no points it writes
        /// "EMPTY".
        /// </summary>
        internal void AppendString(StringBuilder sb)
        {
            if (_points.Count == 0)
            {
                sb.Append("EMPTY");
                return;
            }
            sb.Append("(");
            sb.Append(_points[0].ToString());
            if (_points.Count > 1)
            {
                for (int i = 1; i < _points.Count; i++)
                {
                    sb.Append(",");
                    sb.Append(_points[i].ToString());
                }
            }
            sb.Append(")");
        }
    }

    /// <summary>
    /// Well-Known MultiLineString
    /// </summary>
    public class WellKnownMultiLineString : WellKnownGeometry
    {
        /// <summary>
        /// Each element is a full WellKnownLineString, so in binary form every line carries its own
        /// header and point count.
        /// </summary>
        private IList<WellKnownLineString> _lines;

        public WellKnownMultiLineString()
        {
            _lines = new List<WellKnownLineString>();
        }

        public WellKnownMultiLineString(IList<WellKnownLineString> lines)
        {
            _lines = lines;
        }

        public override GeometryType Type
        {
            get { return GeometryType.MultiLineString; }
        }

        public IList<WellKnownLineString> LineStrings
        {
            get { return _lines; }
        }

        /// <summary>
        /// Layout: order flag, type code, line count, then each line's complete WKB from
        /// WellKnownLineString.ToBinary.
        /// </summary>
        public override byte[] ToBinary()
        {
            List<byte> result = new List<byte>(ByteLength);

            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            result.AddRange(System.BitConverter.GetBytes((uint)_lines.Count));
            foreach (WellKnownLineString p in _lines)
            {
                result.AddRange(p.ToBinary());
            }
            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Lines are written with AppendString, so the result looks like MULTILINESTRING
        /// ((a,b),(c,d)) with no inner LINESTRING tags.
        /// </summary>
        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("MULTILINESTRING ");

            if (_lines.Count == 0)
            {
                sb.Append("EMPTY");
            }
            else
            {
                sb.Append("(");
                _lines[0].AppendString(sb);
                if (_lines.Count > 1)
                {
                    for (int i = 1; i < _lines.Count; i++)
                    {
                        sb.Append(",");
                        _lines[i].AppendString(sb);
                    }
                }
                sb.Append(")");
            }
        }
    }

    /// <summary>
    /// Well-Known MultiPoint
    /// </summary>
    public class WellKnownMultiPoint : WellKnownGeometry
    {
        /// <summary>
        /// Points are WellKnownPoint, so each one is written with its own 5-byte header in the
        /// binary form.
        /// </summary>
        IList<WellKnownPoint> _points;

        public WellKnownMultiPoint()
        {
            _points = new List<WellKnownPoint>();
        }

        public WellKnownMultiPoint(IList<WellKnownPoint> points)
        {
            _points = points;
        }

        public override GeometryType Type
        {
            get { return GeometryType.MultiPoint; }
        }

        public IList<WellKnownPoint> Points
        {
            get { return _points; }
        }

        public override int ByteLength
        {
            get
            {
                // 1 byte (byte order) + 4 bytes (type) + 4 bytes (geometry count) + the number of points multiplied by their size(each one of them have the same size)
                int length = 9;
                if (_points.Count > 0)
                {
                    // Only the first point's ByteLength is read, so for 3 points the total is 9 +
                    // 3 × _points[0].ByteLength.
                    length += _points.Count * _points[0].ByteLength;
                }
                return length;
            }
        }

        public override byte[] ToBinary()
        {
            List<byte> result = new List<byte>(ByteLength);

            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            result.AddRange(System.BitConverter.GetBytes((uint)_points.Count));
            foreach (WellKnownPoint p in _points)
            {
                // Each WellKnownPoint writes its own order flag and type code ahead of its
                // coordinates.
                result.AddRange(p.ToBinary());
            }
            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("MULTIPOINT ");
            if (_points.Count == 0)
            {
                sb.Append("EMPTY");
            }
            else
            {
                sb.Append("(");
                // Each point's AppendString wraps its coordinates in parentheses, giving
                // MULTIPOINT ((p0),(p1)).
                _points[0].AppendString(sb);
                if (_points.Count > 1)
                {
                    for (int i = 1; i < _points.Count; i++)
                    {
                        sb.Append(",");
                        _points[i].AppendString(sb);
                    }
                }
                sb.Append(")");
            }
        }
    }

    /// <summary>
    /// Well-Known MultiPolygon
    /// </summary>
    public class WellKnownMultiPolygon : WellKnownGeometry
    {
        /// <summary>
        /// Each polygon is serialised with its own header and ring count inside this container.
        /// </summary>
        private IList<WellKnownPolygon> _polygons;

        public WellKnownMultiPolygon()
        {
            _polygons = new List<WellKnownPolygon>();
        }

        public WellKnownMultiPolygon(IList<WellKnownPolygon> polygons)
        {
            _polygons = polygons;
        }

        public override GeometryType Type
        {
            get { return GeometryType.MultiPolygon; }
        }

        public IList<WellKnownPolygon> Polygons
        {
            get { return _polygons; }
        }

        public override int ByteLength
        {
            get
            {
                int length = 9;
                foreach (WellKnownPolygon p in _polygons)
                {
                    // Each polygon's length already includes its 9-byte header and all of its
                    // rings.
                    length += p.ByteLength;
                }
                return length;
            }
        }

        public override byte[] ToBinary()
        {
            List<byte> result = new List<byte>(ByteLength);

            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            result.AddRange(System.BitConverter.GetBytes((uint)_polygons.Count));
            foreach (WellKnownPolygon p in _polygons)
            {
                result.AddRange(p.ToBinary());
            }
            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("MULTIPOLYGON ");
            if (_polygons.Count == 0)
            {
                sb.Append("EMPTY");
            }
            else
            {
                sb.Append("(");
                // Polygons are written with AppendString, so each one adds its own parentheses
                // around its rings without a POLYGON tag.
                _polygons[0].AppendString(sb);
                if (_polygons.Count > 1)
                {
                    for (int i = 1; i < _polygons.Count; i++)
                    {
                        sb.Append(",");
                        _polygons[i].AppendString(sb);
                    }
                }
                sb.Append(")");
            }
        }
    }

    /// <summary>
    /// Well-Known Point
    /// </summary>
    public class WellKnownPoint : WellKnownGeometry
    {
        /// <summary>
        /// May be set to null through the Point property; AppendString then writes EMPTY.
        /// </summary>
        private Point _point;

        public WellKnownPoint(Point point)
        {
            _point = point;
        }

        /// <summary>
        /// Shortcut that wraps a new Point built from the two coordinates.
        /// </summary>
        public WellKnownPoint(double x, double y)
        {
            _point = new Point(x, y);
        }

        public override GeometryType Type
        {
            get { return GeometryType.Point; }
        }

        public Point Point
        {
            get { return _point; }
            set { _point = value; }
        }

        public override int ByteLength
        {
            get { return (Point.ByteLength + 5); } // 1 byte (byte order) + 4 bytes (type) + point
        }

        public override byte[] ToBinary()
        {
            List<byte> result = new List<byte>(ByteLength);

            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            // A point has no count field: the 5-byte header is followed directly by the point's
            // own bytes.
            result.AddRange(_point.ToBinary());
            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("POINT ");
            AppendString(sb);
        }

        internal void AppendString(StringBuilder sb)
        {
            if (_point == null)
            {
                sb.Append("EMPTY");
            }
            else
            {
                // Wraps Point.ToString in parentheses. POINT is added only by AppendTaggedString,
                // so MULTIPOINT uses this untagged form.
                sb.AppendFormat("({0})", _point.ToString());
            }
        }
    }

    /// <summary>
    /// Well-Known Polygon
    /// </summary>
    public class WellKnownPolygon : WellKnownGeometry
    {
        /// <summary>
        /// Index 0 is the outer ring and any later rings are inner rings, as the constructors below
        /// place them.
        /// </summary>
        private IList<LinearRing> _linearRings;

        public WellKnownPolygon()
        {
            _linearRings = new List<LinearRing>();
        }

        public WellKnownPolygon(IList<LinearRing> linearRings)
        {
            _linearRings = linearRings;
        }

        public WellKnownPolygon(LinearRing outerRing)
        {
            _linearRings = new List<LinearRing>();
            _linearRings.Add(outerRing);
        }

        /// <summary>
        /// Copies into a new list with room for the inner rings plus one, and adds the outer ring
        /// first so it stays at index 0. For example, 2 inner rings give a capacity of 3.
        /// </summary>
        public WellKnownPolygon(LinearRing outerRing, IList<LinearRing> innerRings)
        {
            _linearRings = new List<LinearRing>(innerRings.Count + 1);
            _linearRings.Add(outerRing);
            foreach (LinearRing r in innerRings)
            {
                _linearRings.Add(r);
            }
        }

        public override GeometryType Type
        {
            get { return GeometryType.Polygon; }
        }

        public IList<LinearRing> LinearRings
        {
            get { return _linearRings; }
        }

        public override int ByteLength
        {
            get
            {
                int length = 9; //1 byte (byte order) + 4 bytes (type) + 4 bytes (number of rings)
                foreach (LinearRing r in _linearRings)
                {
                    // Ring lengths come from LinearRing.ByteLength and are added to the 9-byte
                    // header.
                    length += r.ByteLength;
                }
                return length;
            }
        }

        public override byte[] ToBinary()
        {
            List<byte> result = new List<byte>(ByteLength);

            if (System.BitConverter.IsLittleEndian)
            {
                result.Add((byte)ByteOrder.LittleEndian);
            }
            else
            {
                result.Add((byte)ByteOrder.BigEndian);
            }
            result.AddRange(System.BitConverter.GetBytes((uint)Type));
            // The ring count precedes the rings, and the rings are written in list order, outer
            // ring first.
            result.AddRange(System.BitConverter.GetBytes((uint)_linearRings.Count));
            foreach (LinearRing r in _linearRings)
            {
                result.AddRange(r.ToBinary());
            }
            return result.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendTaggedString(sb);
            return sb.ToString();
        }

        protected internal override void AppendTaggedString(StringBuilder sb)
        {
            sb.Append("POLYGON ");
            AppendString(sb);
        }

        /// <summary>
        /// Writes the untagged body so that WellKnownMultiPolygon can nest polygons; with no rings
        /// it writes "EMPTY".
        /// </summary>
        internal void AppendString(StringBuilder sb)
        {
            if (_linearRings.Count == 0)
            {
                sb.Append("EMPTY");
            }
            else
            {
                sb.Append("(");
                _linearRings[0].AppendString(sb);
                if (_linearRings.Count > 1)
                {
                    for (int i = 1; i < _linearRings.Count; i++)
                    {
                        sb.Append(",");
                        _linearRings[i].AppendString(sb);
                    }
                }
                sb.Append(")");
            }
        }
    }

    /// <summary>
    /// Byte order of the WKB encoding
    /// </summary>
    public enum ByteOrder : byte
    {
        /// <summary>
        /// ToBinary casts these values to the first byte of each geometry: 0 for big-endian and 1
        /// for little-endian.
        /// </summary>
        BigEndian = 0,
        LittleEndian = 1
    }
}
