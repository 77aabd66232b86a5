/*
 * Holds one geometry as well-known binary (WKB) and derives everything else from it on demand.
 * Text input goes through FromWKT, which picks the type from the leading keyword, checks the
 * coordinates with nested regular expressions and stores the result as WKB. ToWKT, the measurement
 * methods and GetExtent parse the stored WKB back into WellKnownGeometry objects. They use a
 * recursive reader that moves a shared byte pointer through the array. Type, areas, lengths and
 * extent are cached in fields, with NaN, Unknown or an empty rectangle meaning not yet computed,
 * and the paths that replace the WKB reset those caches first. Geodesic results treat X as
 * longitude and Y as latitude in degrees and are in metres or square metres.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// Implements IGeometry with the WKB array as the stored geometry; every other instance field
    /// is a cache that must be reset whenever _wkb changes, which _ClearCaches does.
    /// </summary>
    public class Geometry : IGeometry
    {
        #region Fields
        /// <summary>
        /// Stored geometry bytes: a 5-byte header made of a byte-order flag and a 32-bit type code,
        /// then the body. The byte[] constructor and the setter store the caller's array reference
        /// as given.
        /// </summary>
        private byte[] _wkb;
        /// <summary>
        /// Cached type; Unknown means it is read again from _wkb on the next Type access. FromWKT
        /// and the type constructor set it directly, so for empty geometries it can differ from the
        /// type coded in _wkb.
        /// </summary>
        private GeometryType _type;
        /// <summary>
        /// NaN marks each measurement cache as not yet computed, so a NaN result is computed again
        /// on every call.
        /// </summary>
        private double _length = double.NaN;
        private double _area = double.NaN;
        private double _geodesicLength = double.NaN;
        private double _geodesicArea = double.NaN;
        /// <summary>
        /// Extent cache; NaN corners make it empty, which GetExtent treats as not yet computed. The
        /// object is kept and only its corners are overwritten.
        /// </summary>
        private IRectangle _extent = new Rectangle(double.NaN, double.NaN, double.NaN, double.NaN);

        // The following is a list of regular expressions used to parse any supplied Well Known Text geometry representation.
        private static readonly string _pointPattern = @"(?<X>-?(\d+(\.\d*)?|\.\d+)((e|E)-?\d+)?)\s+(?<Y>-?(\d+(\.\d*)?|\.\d+)((e|E)-?\d+)?)";
        /// <summary>
        /// Built on _pointPattern, which captures each coordinate into the named groups X and Y and
        /// accepts an optional minus sign, forms such as 1, 1., 1.5 or .5, and an exponent. This
        /// variant wraps one point in parentheses, e.g. "(1 2)".
        /// </summary>
        private static readonly string _fullPointPattern = string.Format(@"\(\s*{0}\s*\)", _pointPattern);
        /// <summary>
        /// One parenthesised list of comma-separated points, e.g. "(1 2, 3 4)". Because the point
        /// sits inside a repeated group, .NET keeps every X and Y capture of the match, and
        /// _GetListPoints reads them back in order.
        /// </summary>
        private static readonly string _pointListPattern = string.Format(@"\((\s*{0}\s*,?)+\)", _pointPattern);
        /// <summary>
        /// MULTIPOINT body, where each member may be bare "1 2" or wrapped "(1 2)"; both
        /// alternatives feed the same X and Y groups.
        /// </summary>
        private static readonly string _multiPointListPattern = string.Format(@"\((\s*({0}|{1})\s*,?)+\)", _pointPattern, _fullPointPattern);
        /// <summary>
        /// List of point lists, the POLYGON and MULTILINESTRING body, e.g. "((0 0, 1 0, 1 1, 0
        /// 0))".
        /// </summary>
        private static readonly string _listOfListsPattern = string.Format(@"\((\s*{0}\s*,?)+\)", _pointListPattern);
        /// <summary>
        /// One more nesting level, used for the MULTIPOLYGON body.
        /// </summary>
        private static readonly string _listOfListOfListsPattern = string.Format(@"\((\s*{0}\s*,?)+\)", _listOfListsPattern);
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// Starts as an empty geometry collection encoded in WKB.
        /// </summary>
        public Geometry()
        {
            _SetEmpty();
        }

        /// <summary>
        /// Empty geometry that still reports the given type, so ToWKT can produce text such as
        /// "POLYGON EMPTY".
        /// </summary>
        public Geometry(GeometryType type) : this()
        {
            // Must run after this(): _SetEmpty clears _type, so an earlier assignment would be
            // lost.
            _type = type;
        }

        /// <summary>
        /// Keeps the array reference as given; the type is decoded on first access to Type.
        /// </summary>
        public Geometry(byte[] wellKnownBinary)
        {
            _wkb = wellKnownBinary;
        }

        /// <summary>
        /// Parses the text at once, so unsupported or malformed text makes the constructor throw.
        /// </summary>
        public Geometry(string wkt)
        {
            FromWKT(wkt);
        }
        #endregion // Constructors

        #region Public static methods
        /// <summary>
        /// Create a new instance of the appropriate class, depending on the geometry size.
        /// </summary>
        /// <param name="wellKnownBinary"></param>
        /// <returns>Instance of the appropriate IGeometry implementation class.</returns>
        public static IGeometry Create(byte[] wellKnownBinary)
        {
            // If the array is too big, we run the risk of getting an OutOfMemoryException error when
            // using the compact implementation.
            if (wellKnownBinary.Length < 1024)
            {
                // The array length alone decides the implementation: a 1023-byte array goes to
                // CompactGeometry and a 1024-byte one to Geometry.
                return new CompactGeometry(wellKnownBinary);
            }
            else
            {
                return new Geometry(wellKnownBinary);
            }
        }

        /// <summary>
        /// Like Create, but WKB that _IsEmpty recognises becomes a Geometry reporting defaultType
        /// instead of whatever the bytes encode.
        /// </summary>
        public static IGeometry Create(byte[] wellKnownBinary, GeometryType defaultType)
        {
            if (_IsEmpty(wellKnownBinary))
            {
                return new Geometry(defaultType);
            }
            return Create(wellKnownBinary);
        }

        public static WellKnownGeometry ToWellKnownGeometry(IGeometry geometry, bool editable)
        {
            // Delegates to the byte overload with the geometry's WKB.
            return ToWellKnownGeometry(geometry.WellKnownBinary, editable);
        }

        /// <summary>
        /// Parses WKB from offset 0 into WellKnownGeometry objects; editable selects the
        /// List-taking constructors for the parts that are built.
        /// </summary>
        public static WellKnownGeometry ToWellKnownGeometry(byte[] wkb, bool editable)
        {
            // Byte reversal rewrites numbers in place inside the array, so a clone is parsed when
            // the data's order differs from the machine's, and the caller's array is left
            // unchanged. When no reversal is needed the array is read without copying.
            bool reverseBytes = _ReverseBytes(wkb);
            if (reverseBytes)
            {
                wkb = (byte[])wkb.Clone();
            }
            int bytePtr = 0;
            return _ToWellKnownGeometry(wkb, ref bytePtr, reverseBytes, editable);
        }
        #endregion // Static methods

        #region Properties
        public byte[] WellKnownBinary
        {
            get { return _wkb; }
            set
            {
                // Resets all caches, _type included, so the next Type, measurement or extent call
                // reads the new bytes.
                _ClearCaches();
                _wkb = value;
            }
        }

        /// <summary>
        /// Decodes the type from the WKB header when the cache holds Unknown. If the bytes are null
        /// or shorter than 5, the result stays Unknown and is decoded again on every access.
        /// </summary>
        public GeometryType Type
        {
            get
            {
                if (_type == GeometryType.Unknown)
                {
                    this._ExtractType();
                }
                return _type;
            }
        }

        /// <summary>
        /// Judges emptiness from the stored bytes only, not from Type.
        /// </summary>
        public bool IsEmpty()
        {
            return _IsEmpty(_wkb);
        }

        /// <summary>
        /// True for the plain, Z, M and ZM line string types and their multi forms; the Calculate
        /// methods and GetExtent handle only the plain 2D types.
        /// </summary>
        public bool IsLine
        {
            get
            {
                switch (Type)
                {
                    case GeometryType.LineString:
                    case GeometryType.LineStringZ:
                    case GeometryType.LineStringM:
                    case GeometryType.LineStringZM:
                    case GeometryType.MultiLineString:
                    case GeometryType.MultiLineStringZ:
                    case GeometryType.MultiLineStringM:
                    case GeometryType.MultiLineStringZM:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True for the plain, Z, M and ZM point types and their multi forms.
        /// </summary>
        public bool IsPoint
        {
            get
            {
                switch (Type)
                {
                    case GeometryType.Point:
                    case GeometryType.PointZ:
                    case GeometryType.PointM:
                    case GeometryType.PointZM:
                    case GeometryType.MultiPoint:
                    case GeometryType.MultiPointZ:
                    case GeometryType.MultiPointM:
                    case GeometryType.MultiPointZM:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True for the plain, Z, M and ZM polygon types and their multi forms.
        /// </summary>
        public bool IsPolygon
        {
            get
            {
                switch (Type)
                {
                    case GeometryType.Polygon:
                    case GeometryType.PolygonZ:
                    case GeometryType.PolygonM:
                    case GeometryType.PolygonZM:
                    case GeometryType.MultiPolygon:
                    case GeometryType.MultiPolygonZ:
                    case GeometryType.MultiPolygonM:
                    case GeometryType.MultiPolygonZM:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion // Properties

        #region Public functions
        /// <summary>
        /// Planar area cached in _area. Points and lines give 0, and polygons use the shoelace sum
        /// per ring with holes subtracted. Any other type, including Z or M variants and
        /// collections, throws NotSupportedException. An empty geometry returns NaN and leaves the
        /// cache unset.
        /// </summary>
        public double CalculateArea()
        {
            if (double.IsNaN(_area)) // Area has not been calculated yet
            {
                if (!IsEmpty())
                {
                    switch (Type)
                    {
                        case GeometryType.Point:
                        case GeometryType.LineString:
                        case GeometryType.MultiPoint:
                        case GeometryType.MultiLineString:
                            _area = 0;
                            break;
                        case GeometryType.Polygon:
                            // A call that misses the cache parses the WKB again; only the final
                            // number is kept.
                            _area = _CalculateArea((WellKnownPolygon)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiPolygon:
                            _area = _CalculateArea((WellKnownMultiPolygon)_ToWellKnownGeometry());
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            return _area;
        }

        /// <summary>
        /// Same dispatch as CalculateArea, but on a sphere of radius 6378137 m. X is taken as
        /// longitude and Y as latitude in degrees, and the result is in square metres.
        /// </summary>
        public double CalculateGeodesicArea()
        {
            if (double.IsNaN(_geodesicArea)) // Area has not been calculated yet
            {
                if (!IsEmpty())
                {
                    switch (Type)
                    {
                        case GeometryType.Point:
                        case GeometryType.LineString:
                        case GeometryType.MultiPoint:
                        case GeometryType.MultiLineString:
                            _geodesicArea = 0;
                            break;
                        case GeometryType.Polygon:
                            _geodesicArea = _CalculateGeodesicArea((WellKnownPolygon)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiPolygon:
                            _geodesicArea = _CalculateGeodesicArea((WellKnownMultiPolygon)_ToWellKnownGeometry());
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            return _geodesicArea;
        }

        /// <summary>
        /// Planar length: line strings sum their segment lengths, polygons sum every ring including
        /// holes, and points give 0. Other types throw, and an empty geometry gives NaN.
        /// </summary>
        public double CalculateLength()
        {
            if (double.IsNaN(_length)) // Length has not been calculated yet
            {
                if (!IsEmpty())
                {
                    switch (Type)
                    {
                        case GeometryType.Point:
                        case GeometryType.MultiPoint:
                            _length = 0;
                            break;
                        case GeometryType.LineString:
                            _length = _CalculateLength((WellKnownLineString)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiLineString:
                            _length = _CalculateLength((WellKnownMultiLineString)_ToWellKnownGeometry());
                            break;
                        case GeometryType.Polygon:
                            _length = _CalculateLength((WellKnownPolygon)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiPolygon:
                            _length = _CalculateLength((WellKnownMultiPolygon)_ToWellKnownGeometry());
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            return _length;
        }

        /// <summary>
        /// Geodesic counterpart of CalculateLength, in metres, summing _CalculateGeodesicDistance
        /// over every segment.
        /// </summary>
        public double CalculateGeodesicLength()
        {
            // A NaN from a failure to converge is never cached, so it is recomputed.
            if (double.IsNaN(_geodesicLength)) // Length has not been calculated yet
            {
                if (!IsEmpty())
                {
                    switch (Type)
                    {
                        case GeometryType.Point:
                        case GeometryType.MultiPoint:
                            _geodesicLength = 0;
                            break;
                        case GeometryType.LineString:
                            _geodesicLength = _CalculateGeodesicLength((WellKnownLineString)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiLineString:
                            _geodesicLength = _CalculateGeodesicLength((WellKnownMultiLineString)_ToWellKnownGeometry());
                            break;
                        case GeometryType.Polygon:
                            _geodesicLength = _CalculateGeodesicLength((WellKnownPolygon)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiPolygon:
                            _geodesicLength = _CalculateGeodesicLength((WellKnownMultiPolygon)_ToWellKnownGeometry());
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            return _geodesicLength;
        }

        /// <summary>
        /// Bounding box of the coordinates. It is computed into a temporary rectangle and copied
        /// into the _extent cache corner by corner, and polygons contribute only their first ring.
        /// </summary>
        public IRectangle GetExtent()
        {
            if (_extent.IsEmpty()) // Extent has not been calculated yet
            {
                if (!IsEmpty())
                {
                    IRectangle extent = new Rectangle();
                    extent.SetEmpty();
                    switch (Type)
                    {
                        case GeometryType.Point:
                            _ExpandExtent(extent, (WellKnownPoint)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiPoint:
                            _ExpandExtent(extent, (WellKnownMultiPoint)_ToWellKnownGeometry());
                            break;
                        case GeometryType.LineString:
                            _ExpandExtent(extent, (WellKnownLineString)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiLineString:
                            _ExpandExtent(extent, (WellKnownMultiLineString)_ToWellKnownGeometry());
                            break;
                        case GeometryType.Polygon:
                            _ExpandExtent(extent, (WellKnownPolygon)_ToWellKnownGeometry());
                            break;
                        case GeometryType.MultiPolygon:
                            _ExpandExtent(extent, (WellKnownMultiPolygon)_ToWellKnownGeometry());
                            break;
                        default:
                            throw new NotSupportedException();
                    }

                    // An extent that stays empty is not copied, so the cache remains empty and the
                    // next call computes it again.
                    if (!extent.IsEmpty())
                    {
                        _extent.LowerLeftPoint.X = extent.LowerLeftPoint.X;
                        _extent.LowerLeftPoint.Y = extent.LowerLeftPoint.Y;
                        _extent.UpperRightPoint.X = extent.UpperRightPoint.X;
                        _extent.UpperRightPoint.Y = extent.UpperRightPoint.Y;
                    }

                    ((IDisposable)extent).Dispose();
                    extent = null;
                }
            }

            // Builds a new Rectangle from the cached numbers on each call, so changes the caller
            // makes to it do not reach _extent.
            return new Rectangle(_extent.LowerLeftPoint.X, _extent.UpperRightPoint.X, _extent.UpperLeftPoint.Y, _extent.LowerLeftPoint.Y);
        }

        /// <summary>
        /// Converts Well Known Text geometry representation to its binary equivalent.
        /// </summary>
        /// <param name="wkt"></param>
        public void FromWKT(string wkt)
        {
            // Caches are cleared first because each branch below either rewrites _wkb or empties
            // it. Each regex starts searching right after the keyword, whose length is passed as
            // the start offset.
            _ClearCaches();
            // Sets _type from the leading keyword, ignoring case. It returns false for null or
            // blank text and throws for an unknown keyword, which includes text with leading
            // spaces.
            bool hasCoordinates = _ExtractType(wkt);
            // Any text ending in EMPTY, in any case, is treated as empty whatever comes between
            // the keyword and that word.
            if (!hasCoordinates || wkt.EndsWith("EMPTY", StringComparison.InvariantCultureIgnoreCase))
            {
                // _SetEmpty resets _type to Unknown, so the parsed type is saved and restored;
                // this keeps "LINESTRING EMPTY" reporting LineString. Null or blank text keeps
                // GeometryCollection.
                var type = _type;
                _SetEmpty();
                _type = type;
                return;
            }

            // This is a POINT
            if (_type == GeometryType.Point)
            {
                Regex rx = new Regex(_pointPattern);
                // Exactly one point must match after the keyword. For "POINT (1.5 -2e3)", X is
                // "1.5" and Y is "-2e3", parsed with the invariant culture so the decimal
                // separator is always a dot.
                Match match = _ConfirmMatch(wkt, rx, "POINT".Length);
                double x = double.Parse(match.Groups["X"].Captures[0].Value, CultureInfo.InvariantCulture);
                double y = double.Parse(match.Groups["Y"].Captures[0].Value, CultureInfo.InvariantCulture);
                WellKnownPoint point = new WellKnownPoint(x, y);
                _wkb = point.ToBinary();
                return;
            }

            // This is a LINESTRING
            if (_type == GeometryType.LineString)
            {
                Regex rx = new Regex(_pointListPattern);
                Match match = _ConfirmMatch(wkt, rx, "LINESTRING".Length);
                // For "LINESTRING (0 0, 3 4)", the single match holds X captures 0 and 3 and Y
                // captures 0 and 4, which give two points.
                Point[] points = _GetListPoints(match);
                WellKnownLineString line = new WellKnownLineString(points);
                _wkb = line.ToBinary();
                return;
            }

            // This is a POLYGON
            if (_type == GeometryType.Polygon)
            {
                // The whole body is first checked to be one list of lists. The ring lists are then
                // found separately, each becoming one LinearRing in text order; the first is the
                // ring that area and extent treat as the outer one.
                Regex rx = new Regex(_listOfListsPattern);
                _ConfirmMatch(wkt, rx, "POLYGON".Length);
                rx = new Regex(_pointListPattern);
                MatchCollection matches = rx.Matches(wkt, "POLYGON".Length);
                List<LinearRing> linearRings = new List<LinearRing>(matches.Count);
                foreach (Match match in matches)
                {
                    Point[] points = _GetListPoints(match);
                    linearRings.Add(new LinearRing(points));
                }
                WellKnownPolygon polygon = new WellKnownPolygon(linearRings.ToArray());
                _wkb = polygon.ToBinary();
                return;
            }

            // This is a MULTIPOINT
            if (_type == GeometryType.MultiPoint)
            {
                Regex rx = new Regex(_multiPointListPattern);
                // Members can mix forms: "MULTIPOINT (1 2, (3 4))" yields the points (1,2) and
                // (3,4) from one match.
                Match match = _ConfirmMatch(wkt, rx, "MULTIPOINT".Length);
                Point[] points = _GetListPoints(match);

                WellKnownPoint[] wellKnownPoints = new WellKnownPoint[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    wellKnownPoints[i] = new WellKnownPoint(points[i]);
                }
                WellKnownMultiPoint multiPoint = new WellKnownMultiPoint(wellKnownPoints);
                _wkb = multiPoint.ToBinary();
                return;
            }

            // This is a MULTILINESTRING
            if (_type == GeometryType.MultiLineString)
            {
                Regex rx = new Regex(_listOfListsPattern);
                // Each inner list becomes one line string, so "MULTILINESTRING ((0 0, 1 1), (2 2,
                // 3 3))" gives two lines of two points each.
                _ConfirmMatch(wkt, rx, "MULTILINESTRING".Length);
                rx = new Regex(_pointListPattern);
                MatchCollection matches = rx.Matches(wkt, "MULTILINESTRING".Length);
                List<WellKnownLineString> lines = new List<WellKnownLineString>(matches.Count);
                foreach (Match match in matches)
                {
                    Point[] points = _GetListPoints(match);
                    lines.Add(new WellKnownLineString(points));
                }
                WellKnownMultiLineString multiLineString = new WellKnownMultiLineString(lines.ToArray());
                _wkb = multiLineString.ToBinary();
                return;
            }

            // This is a MULTIPOLYGON
            if (_type == GeometryType.MultiPolygon)
            {
                // Uses three levels. The full body is confirmed once, then each polygon's list of
                // lists is matched. Rings are sought only inside that polygon's matched text, so
                // rings cannot mix between polygons.
                Regex rx = new Regex(_listOfListOfListsPattern);
                _ConfirmMatch(wkt, rx, "MULTIPOLYGON".Length);

                rx = new Regex(_listOfListsPattern);
                MatchCollection polygonListMatches = rx.Matches(wkt, "MULTIPOLYGON".Length);
                List<WellKnownPolygon> polygons = new List<WellKnownPolygon>(polygonListMatches.Count);
                foreach (Match polygonMatch in polygonListMatches)
                {
                    rx = new Regex(_pointListPattern);
                    MatchCollection matches = rx.Matches(polygonMatch.Value);
                    List<LinearRing> linearRings = new List<LinearRing>(matches.Count);
                    foreach (Match match in matches)
                    {
                        Point[] points = _GetListPoints(match);
                        linearRings.Add(new LinearRing(points));
                    }
                    WellKnownPolygon polygon = new WellKnownPolygon(linearRings.ToArray());
                    polygons.Add(polygon);
                }
                WellKnownMultiPolygon multiPolygon = new WellKnownMultiPolygon(polygons.ToArray());
                _wkb = multiPolygon.ToBinary();
                return;
            }
            // Reached for GEOMETRYCOLLECTION text with coordinates, which the keyword check
            // accepts but no branch above converts.
            throw new NotSupportedException(string.Format(GISManager_Common.Error_Geometry_UnsupportedGeometryTypeText, _type));

        }

        /// <summary>
        /// Converts the geometry from binary representation to Well Known Text geometry representation.
        /// </summary>
        /// <returns></returns>
        public string ToWKT()
        {
            // Parses the stored WKB. An empty collection is rendered from the cached Type instead,
            // because a geometry built empty with a given type still holds collection bytes.
            WellKnownGeometry geometry = _ToWellKnownGeometry();
            if (geometry.Type == GeometryType.GeometryCollection && ((WellKnownGeometryCollection)geometry).Geometries.Count == 0)
            {
                switch (Type)
                {
                    case GeometryType.Point:
                        return "POINT EMPTY";
                    case GeometryType.LineString:
                        return "LINESTRING EMPTY";
                    case GeometryType.Polygon:
                        return "POLYGON EMPTY";
                    case GeometryType.MultiPoint:
                        return "MULTIPOINT EMPTY";
                    case GeometryType.MultiLineString:
                        return "MULTILINESTRING EMPTY";
                    case GeometryType.MultiPolygon:
                        return "MULTIPOLYGON EMPTY";
                    default:
                        // Types with no EMPTY text here, GeometryCollection included, fall back to
                        // the parsed geometry's own text.
                        return geometry.ToString();
                }
            }
            return geometry.ToString();
        }
        #endregion // Public methods

        #region Internal static functions
        internal static bool _ReverseBytes(byte[] wkb)
        {
            // True when the byte-order flag in the first byte differs from the machine's order;
            // little-endian data on a little-endian machine needs no reversal. Any first byte
            // other than the little-endian value counts as the other order, and an empty array
            // throws.
            bool isLittleEndian = wkb[0] == (byte)ByteOrder.LittleEndian;
            return !(isLittleEndian == BitConverter.IsLittleEndian);
        }

        /// <summary>
        /// Reads the 32-bit type code that follows the order byte, using that byte's order. It
        /// returns Unknown for null and for arrays of 4 bytes or fewer, and casts other codes, such
        /// as those of Z or M types, as they are.
        /// </summary>
        internal static GeometryType _ExtractType(byte[] wkb)
        {
            GeometryType type = GeometryType.Unknown;
            if (wkb != null)
            {
                if (wkb.Length > 4)
                {
                    // Bytes 1 to 4 are copied and the copy is reversed, so the input array is
                    // never changed here.
                    byte[] temp = wkb.Take(5).Skip(1).ToArray();
                    if (_ReverseBytes(wkb))
                    {
                        Array.Reverse(temp);
                    }
                    type = (GeometryType)BitConverter.ToInt32(temp, 0);
                }
            }
            return type;
        }

        /// <summary>
        /// Tests whether the well known binary is the binary representation of an empty geometry.
        /// </summary>
        /// <param name="wkb"></param>
        /// <returns></returns>
        internal static bool _IsEmpty(byte[] wkb)
        {
            // True only for a 9-byte array equal to this fixed sequence, compared through
            // BitConverter's dash-separated hex text. A null array throws.
            return wkb.Length == 9 && string.Equals("01-07-00-00-00-00-00-00-00", BitConverter.ToString(wkb), StringComparison.InvariantCulture);
        }
        #endregion // Internal static functions

        #region Private functions

        /// <summary>
        /// Recursive WKB reader. bytePtr is shared by reference with every extractor, so each one
        /// consumes exactly its own bytes and leaves the pointer at the next geometry, while
        /// reverseBytes stays fixed for the whole array. Only the plain 2D types and collections
        /// are handled; others throw with the numeric code.
        /// </summary>
        private static WellKnownGeometry _ToWellKnownGeometry(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            // The 5-byte header at the pointer is copied so _ExtractType reads the type with that
            // geometry's own order flag. The pointer is not moved here; each extractor skips the
            // header itself.
            byte[] header = wkb.Skip(bytePtr).Take(5).ToArray();
            GeometryType type = _ExtractType(header);
            switch (type)
            {
                case GeometryType.Point:
                    return _ExtractWKPoint(wkb, ref bytePtr, reverseBytes);
                case GeometryType.LineString:
                    return _ExtractWKLineString(wkb, ref bytePtr, reverseBytes, editable);
                case GeometryType.Polygon:
                    return _ExtractWKPolygon(wkb, ref bytePtr, reverseBytes, editable);
                case GeometryType.MultiPoint:
                    return _ExtractWKMultiPoint(wkb, ref bytePtr, reverseBytes, editable);
                case GeometryType.MultiLineString:
                    return _ExtractWKMultiLineString(wkb, ref bytePtr, reverseBytes, editable);
                case GeometryType.MultiPolygon:
                    return _ExtractWKMultiPolygon(wkb, ref bytePtr, reverseBytes, editable);
                case GeometryType.GeometryCollection:
                    return _ExtractWKGeometryCollection(wkb, ref bytePtr, reverseBytes, editable);
                default:
                    throw new NotSupportedException(string.Format(GISManager_Common.Error_Geometry_UnsupportedGeometryTypeBinary, (int)type));
            }
        }

        /// <summary>
        /// Reads two consecutive doubles, 16 bytes, as X and then Y.
        /// </summary>
        private static Point _ExtractPoint(byte[] wkb, ref int bytePtr, bool reverseBytes)
        {
            double x = _ToDouble(wkb, ref bytePtr, reverseBytes);
            double y = _ToDouble(wkb, ref bytePtr, reverseBytes);
            return new Point(x, y);
        }

        private static WellKnownGeometry _ExtractWKPoint(byte[] wkb, ref int bytePtr, bool reverseBytes)
        {
            // Skips the 5-byte header, so one point consumes 21 bytes in all.
            bytePtr += 5;
            var point = _ExtractPoint(wkb, ref bytePtr, reverseBytes);
            return new WellKnownPoint(point);
        }

        private static WellKnownGeometry _ExtractWKLineString(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            bytePtr += 5;
            uint count = _ToUint(wkb, ref bytePtr, reverseBytes);
            // The point count follows the header. _CheckCount rejects counts that cannot fit
            // before the array is allocated; 3 points, for example, need 48 bytes.
            _CheckCount(wkb, bytePtr, count, 16);
            Point[] points = new Point[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = _ExtractPoint(wkb, ref bytePtr, reverseBytes);
            }
            // editable only selects the List-taking constructor; the parsed points are the same
            // either way.
            if (editable)
            {
                return new WellKnownLineString(points.ToList());
            }
            return new WellKnownLineString(points);
        }

        private static WellKnownGeometry _ExtractWKPolygon(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            bytePtr += 5;
            uint count = _ToUint(wkb, ref bytePtr, reverseBytes);
            // Each ring needs at least its own 4-byte point count, hence the minimum of 4 bytes
            // per ring.
            _CheckCount(wkb, bytePtr, count, 4);
            LinearRing[] linearRings = new LinearRing[count];
            for (int i = 0; i < count; i++)
            {
                uint pointCount = _ToUint(wkb, ref bytePtr, reverseBytes);
                // Each ring's point count is checked against the bytes left at that position.
                _CheckCount(wkb, bytePtr, pointCount, 16);
                Point[] points = new Point[pointCount];
                for (int j = 0; j < points.Length; j++)
                {
                    points[j] = _ExtractPoint(wkb, ref bytePtr, reverseBytes);
                }
                if (editable)
                {
                    linearRings[i] = new LinearRing(points.ToList());
                }
                else
                {
                    linearRings[i] = new LinearRing(points);
                }
            }
            if (editable)
            {
                return new WellKnownPolygon(linearRings.ToList());
            }
            return new WellKnownPolygon(linearRings);
        }

        private static WellKnownGeometry _ExtractWKMultiPoint(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            bytePtr += 5;
            uint count = _ToUint(wkb, ref bytePtr, reverseBytes);
            // Each member is a full point with its own header: 5 + 16 = 21 bytes.
            _CheckCount(wkb, bytePtr, count, 21);
            WellKnownPoint[] points = new WellKnownPoint[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = (WellKnownPoint)_ExtractWKPoint(wkb, ref bytePtr, reverseBytes);
            }
            if (editable)
            {
                return new WellKnownMultiPoint(points.ToList());
            }
            return new WellKnownMultiPoint(points);
        }

        private static WellKnownGeometry _ExtractWKMultiLineString(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            bytePtr += 5;
            uint count = _ToUint(wkb, ref bytePtr, reverseBytes);
            // Each member is a complete line string, whose header and count alone take 5 + 4 = 9
            // bytes.
            _CheckCount(wkb, bytePtr, count, 9);
            WellKnownLineString[] lineStrings = new WellKnownLineString[count];
            for (int i = 0; i < count; i++)
            {
                lineStrings[i] = (WellKnownLineString)_ExtractWKLineString(wkb, ref bytePtr, reverseBytes, editable);
            }
            if (editable)
            {
                return new WellKnownMultiLineString(lineStrings.ToList());
            }
            return new WellKnownMultiLineString(lineStrings);
        }

        private static WellKnownGeometry _ExtractWKMultiPolygon(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            bytePtr += 5;
            uint count = _ToUint(wkb, ref bytePtr, reverseBytes);
            // Same 9-byte minimum, because each polygon has a header and a ring count.
            _CheckCount(wkb, bytePtr, count, 9);
            WellKnownPolygon[] polygons = new WellKnownPolygon[count];
            for (int i = 0; i < count; i++)
            {
                polygons[i] = (WellKnownPolygon)_ExtractWKPolygon(wkb, ref bytePtr, reverseBytes, editable);
            }
            if (editable)
            {
                return new WellKnownMultiPolygon(polygons.ToList());
            }
            return new WellKnownMultiPolygon(polygons);
        }

        private static WellKnownGeometry _ExtractWKGeometryCollection(byte[] wkb, ref int bytePtr, bool reverseBytes, bool editable)
        {
            bytePtr += 5;
            uint count = _ToUint(wkb, ref bytePtr, reverseBytes);
            // A member's header plus a 4-byte count is taken as the 9-byte minimum per member.
            _CheckCount(wkb, bytePtr, count, 9);

            WellKnownGeometry[] geometries = new WellKnownGeometry[count];
            for (int i = 0; i < count; i++)
            {
                // Members are read through the dispatcher, so collections may nest and each
                // member's own header decides its type.
                geometries[i] = _ToWellKnownGeometry(wkb, ref bytePtr, reverseBytes, editable);
            }
            if (editable)
            {
                return new WellKnownGeometryCollection(geometries.ToList());
            }
            return new WellKnownGeometryCollection(geometries);
        }

        /// <summary>
        /// Guards allocation against corrupt counts: the count times the smallest possible item
        /// size must fit in the bytes left. The long arithmetic avoids overflow, since
        /// uint.MaxValue × 21 still fits, and a pointer past the end also fails. Both cases throw
        /// ArgumentException.
        /// </summary>
        private static void _CheckCount(byte[] wkb, int bytePtr, uint count, int minItemSize)
        {
            long remaining = wkb.Length - bytePtr;
            if (remaining < 0 || (long)count * minItemSize > remaining)
            {
                throw new ArgumentException("Invalid geometry.");
            }
        }

        /// <summary>
        /// Reverses the 8 bytes in place when needed, which is why callers that must keep their
        /// array unchanged parse a clone. A read beyond the array throws.
        /// </summary>
        private static double _ToDouble(byte[] wellKnownBinary, ref int bytePtr, bool reverseBytes)
        {
            if (reverseBytes)
            {
                Array.Reverse(wellKnownBinary, bytePtr, 8);
            }
            double d = BitConverter.ToDouble(wellKnownBinary, bytePtr);
            bytePtr += 8;
            return d;
        }

        /// <summary>
        /// Same in-place scheme for a 4-byte unsigned count.
        /// </summary>
        private static uint _ToUint(byte[] wellKnownBinary, ref int bytePtr, bool reverseBytes)
        {
            if (reverseBytes)
            {
                Array.Reverse(wellKnownBinary, bytePtr, 4);
            }
            uint d = BitConverter.ToUInt32(wellKnownBinary, bytePtr);
            bytePtr += 4;
            return d;
        }

        private void _ExtractType()
        {
            // Refreshes _type from the stored bytes.
            _type = _ExtractType(_wkb);
        }

        /// <summary>
        /// Tests the start of the text for each keyword, ignoring case. The order is harmless
        /// because none of these keywords is a prefix of another.
        /// </summary>
        private bool _ExtractType(string wkt)
        {
            if (wkt == null)
            {
                _type = GeometryType.GeometryCollection;
                return false;
            }

            if (wkt.StartsWith("POINT", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.Point;
            }
            else if (wkt.StartsWith("LINESTRING", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.LineString;
            }
            else if (wkt.StartsWith("POLYGON", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.Polygon;
            }
            else if (wkt.StartsWith("MULTIPOINT", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.MultiPoint;
            }
            else if (wkt.StartsWith("MULTILINESTRING", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.MultiLineString;
            }
            else if (wkt.StartsWith("MULTIPOLYGON", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.MultiPolygon;
            }
            else if (wkt.StartsWith("GEOMETRYCOLLECTION", true, CultureInfo.InvariantCulture))
            {
                _type = GeometryType.GeometryCollection;
            }
            else
            {
                // Blank text is handled like null: the type is GeometryCollection and there are no
                // coordinates.
                if (wkt.Trim() == string.Empty)
                {
                    _type = GeometryType.GeometryCollection;
                    return false;
                }
                throw new NotSupportedException(string.Format(GISManager_Common.Error_Geometry_UnsupportedGeometryTypeText, wkt));
            }
            return true;
        }

        /// <summary>
        /// Confirms the input yields exactly one match.
        /// </summary>
        /// <param name="wkt"></param>
        /// <param name="rx"></param>
        /// <param name="start"></param>
        /// <returns>Returns the Match that passed verification.</returns>
        /// <exception cref="Exception">Thrown when the input does not yield exactly one match.</exception>
        private Match _ConfirmMatch(string wkt, Regex rx, int start)
        {
            // The search starts after the keyword. Zero matches means malformed coordinates and
            // more than one means more than one body; both throw a plain Exception rather than
            // ArgumentException.
            var matches = rx.Matches(wkt, start);
            if (matches.Count != 1)
            {
                throw new Exception("Invalid geometry.");
            }
            return matches[0];
        }

        #region Internal state functions
        /// <summary>
        /// Replaces the WKB with an empty collection. Because _ClearCaches also resets _type,
        /// callers that want to keep a type assign it afterwards.
        /// </summary>
        private void _SetEmpty()
        {
            _ClearCaches();
            WellKnownGeometryCollection emptycollection = new WellKnownGeometryCollection(new WellKnownGeometry[] { });
            _wkb = emptycollection.ToBinary();
        }

        /// <summary>
        /// Sets every cache to its not-computed marker: NaN for the measures, Unknown for the type
        /// and an empty extent. Must run whenever _wkb changes.
        /// </summary>
        private void _ClearCaches()
        {
            _area = double.NaN;
            _length = double.NaN;
            _geodesicArea = double.NaN;
            _geodesicLength = double.NaN;
            _type = GeometryType.Unknown;
            _extent.SetEmpty();
        }
        #endregion // Internal state functions

        /// <summary>
        /// Pairs the i-th X capture with the i-th Y capture. The point pattern captures both groups
        /// in each match, so the two counts agree.
        /// </summary>
        private Point[] _GetListPoints(Match pointListMatch)
        {
            var xCaptures = pointListMatch.Groups["X"].Captures;
            var yCaptures = pointListMatch.Groups["Y"].Captures;
            int count = xCaptures.Count;
            Point[] points = new Point[count];
            for (int i = 0; i < count; i++)
            {
                double x = double.Parse(xCaptures[i].Value, CultureInfo.InvariantCulture);
                double y = double.Parse(yCaptures[i].Value, CultureInfo.InvariantCulture);
                points[i] = new Point(x, y);
            }
            return points;
        }

        /// <summary>
        /// Parses the stored WKB in read-only form. The bytes are cloned only when reversal is
        /// needed, so the in-place byte swaps never rewrite _wkb.
        /// </summary>
        private WellKnownGeometry _ToWellKnownGeometry()
        {
            byte[] bytes = _wkb;
            bool reverseBytes = _ReverseBytes(_wkb);
            if (reverseBytes)
            {
                bytes = (byte[])_wkb.Clone();
            }
            int bytePtr = 0;
            return _ToWellKnownGeometry(bytes, ref bytePtr, reverseBytes, false);
        }

        /// <summary>
        /// Sums the polygon areas; holes are handled inside each polygon.
        /// </summary>
        private double _CalculateArea(WellKnownMultiPolygon multiPolygon)
        {
            double area = 0;
            foreach (WellKnownPolygon polygon in multiPolygon.Polygons)
            {
                area += _CalculateArea(polygon);
            }
            return area;
        }

        /// <summary>
        /// The first ring's area minus that of every later ring; a polygon without rings gives 0.
        /// </summary>
        private double _CalculateArea(WellKnownPolygon polygon)
        {
            double area = 0;
            if (polygon.LinearRings.Count > 0)
            {
                area = _CalculateArea(polygon.LinearRings[0].Points);
                for (int i = 1; i < polygon.LinearRings.Count; i++)
                {
                    area -= _CalculateArea(polygon.LinearRings[i].Points);
                }
            }
            return area;
        }

        /// <summary>
        /// Sums the polygons' geodesic areas.
        /// </summary>
        private double _CalculateGeodesicArea(WellKnownMultiPolygon multiPolygon)
        {
            double area = 0;
            foreach (WellKnownPolygon polygon in multiPolygon.Polygons)
            {
                area += _CalculateGeodesicArea(polygon);
            }
            return area;
        }

        /// <summary>
        /// The first ring's geodesic area minus that of every later ring; a polygon without rings
        /// gives 0.
        /// </summary>
        private double _CalculateGeodesicArea(WellKnownPolygon polygon)
        {
            double area = 0;
            if (polygon.LinearRings.Count > 0)
            {
                area = _CalculateGeodesicArea(polygon.LinearRings[0].Points);
                for (int i = 1; i < polygon.LinearRings.Count; i++)
                {
                    area -= _CalculateGeodesicArea(polygon.LinearRings[i].Points);
                }
            }
            return area;
        }

        /// <summary>
        /// Spherical ring area. For each edge, the longitude step in radians is multiplied by 2 +
        /// sin φ1 + sin φ2; the sum is scaled by R²/2 with R = 6378137 m. Abs makes the ring's
        /// winding irrelevant. Rings with fewer than 4 points give 0, and open rings throw.
        /// </summary>
        private double _CalculateGeodesicArea(IList<Point> points)
        {
            double area = 0;
            if (points.Count > 3) // At least 4 points required
            {
                // The last point must repeat the first exactly; the error message shows both
                // points.
                if ((points[0].X != points[points.Count - 1].X) ||
                    (points[0].Y != points[points.Count - 1].Y))
                {
                    throw new ArgumentException(string.Format(GISManager_Common.Error_Geometry_PolygonNotClosed, points[points.Count - 1], points[0]));
                }
                for (int i = 1; i < points.Count; i++)
                {
                    Point point1 = points[i - 1];
                    Point point2 = points[i];
                    area += _DegreeToRadian(point2.X - point1.X) * (2 + Math.Sin(_DegreeToRadian(point1.Y)) + Math.Sin(_DegreeToRadian(point2.Y)));
                }
            }
            return Math.Abs(area * 6378137.0 * 6378137.0 / 2.0);
        }

        /// <summary>
        /// Degrees to radians, so 180 gives π.
        /// </summary>
        private double _DegreeToRadian(double angle)
        {
            return (Math.PI * angle) / 180.0;
        }

        /// <summary>
        /// Shoelace formula. For the unit square (0 0, 1 0, 1 1, 0 1, 0 0) the edge terms are 0, 1,
        /// 1 and 0, summing to 2, and halving gives 1. Abs removes the sign that depends on
        /// winding.
        /// </summary>
        private double _CalculateArea(IList<Point> points)
        {
            double area = 0;
            if (points.Count > 3) // At least 4 points required
            {
                if ((points[0].X != points[points.Count - 1].X) ||
                    (points[0].Y != points[points.Count - 1].Y))
                {
                    throw new ArgumentException(string.Format(GISManager_Common.Error_Geometry_PolygonNotClosed, points[points.Count - 1], points[0]));
                }
                for (int i = 1; i < points.Count; i++)
                {
                    Point point1 = points[i - 1];
                    Point point2 = points[i];
                    area += (point1.X * point2.Y);
                    area -= (point2.X * point1.Y);
                }
                area /= 2;
            }
            return Math.Abs(area);
        }

        private double _CalculateLength(WellKnownMultiPolygon multiPolygon)
        {
            double length = 0;
            foreach (WellKnownPolygon polygon in multiPolygon.Polygons)
            {
                length += _CalculateLength(polygon);
            }
            return length;
        }

        /// <summary>
        /// Perimeter counts every ring, holes included.
        /// </summary>
        private double _CalculateLength(WellKnownPolygon polygon)
        {
            double length = 0;
            foreach (LinearRing linearRing in polygon.LinearRings)
            {
                length += _CalculateLength(linearRing.Points);
            }
            return length;
        }

        private double _CalculateLength(WellKnownMultiLineString multiLine)
        {
            double length = 0;
            foreach (WellKnownLineString line in multiLine.LineStrings)
            {
                length += _CalculateLength(line);
            }
            return length;
        }

        private double _CalculateLength(WellKnownLineString line)
        {
            return _CalculateLength(line.Points);
        }

        /// <summary>
        /// Sum of straight segment lengths, so (0 0) to (3 4) adds 5. Fewer than 2 points gives 0.
        /// </summary>
        private double _CalculateLength(IList<Point> points)
        {
            double length = 0;
            if (points.Count > 1)
            {
                for (int i = 1; i < points.Count; i++)
                {
                    Point point1 = points[i - 1];
                    Point point2 = points[i];
                    double deltaX = point2.X - point1.X;
                    double deltaY = point2.Y - point1.Y;
                    length += Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));
                }
            }
            return length;
        }

        private double _CalculateGeodesicLength(WellKnownMultiPolygon multiPolygon)
        {
            double length = 0;
            foreach (WellKnownPolygon polygon in multiPolygon.Polygons)
            {
                length += _CalculateGeodesicLength(polygon);
            }
            return length;
        }

        private double _CalculateGeodesicLength(WellKnownPolygon polygon)
        {
            double length = 0;
            foreach (LinearRing linearRing in polygon.LinearRings)
            {
                length += _CalculateGeodesicLength(linearRing.Points);
            }
            return length;
        }

        private double _CalculateGeodesicLength(WellKnownMultiLineString multiLine)
        {
            double length = 0;
            foreach (WellKnownLineString line in multiLine.LineStrings)
            {
                length += _CalculateGeodesicLength(line);
            }
            return length;
        }

        private double _CalculateGeodesicLength(WellKnownLineString line)
        {
            return _CalculateGeodesicLength(line.Points);
        }

        /// <summary>
        /// Sum of geodesic segment distances. A NaN from any segment makes the total NaN.
        /// </summary>
        private double _CalculateGeodesicLength(IList<Point> points)
        {
            double length = 0;
            if (points.Count > 1)
            {
                for (int i = 1; i < points.Count; i++)
                {
                    Point point0 = points[i - 1];
                    Point point1 = points[i];
                    length += _CalculateGeodesicDistance(point0, point1);
                }
            }
            return length;
        }

        /// <summary>
        /// Calculates the geodesic distance between two points.
        /// </summary>
        /// <param name="p0">First point coordinates (latitude and longitude) in WGS84 (EPSG:4326).</param>
        /// <param name="p1">Second point.</param>
        /// <returns>Distance in meters.</returns>
        /// <remarks>
        /// Based on the Vincenty algorithm.
        /// </remarks>
        private double _CalculateGeodesicDistance(Point p0, Point p1)
        {
            // WGS84 model constants
            double semiMajorAxis = 6378137.0;                     // a = semiMajorAxis [m]
            double semiMinorAxis = 6356752.3142;                  // b = semiMinorAxis [m]
            double flattening = 1 / 298.257223563;                // f = angular flattening

            double L = _DegreeToRadian(p1.X - p0.X);              // L = difference in longitude
            // Reduced latitudes from tan U = (1 − f)·tan φ, with Y taken as the latitude in
            // degrees.
            double U0 = Math.Atan((1 - flattening) * Math.Tan(_DegreeToRadian(p0.Y)));
            double U1 = Math.Atan((1 - flattening) * Math.Tan(_DegreeToRadian(p1.Y)));
            double sinU0 = Math.Sin(U0);
            double cosU0 = Math.Cos(U0);
            double sinU1 = Math.Sin(U1);
            double cosU1 = Math.Cos(U1);

            double lambda = L;                                    // Correction of lambda

            double previousLambda = 2 * Math.PI;

            // Declared outside the loop because the values from the last pass feed the series
            // after it.
            double sinSigma = 0;
            double cosSigma = 0;
            double sigma = 0;
            double cosSquaredAlpha = 0;
            double cos2SigmaM = 0;

            // Iterative solution (should normally converge within 4-5 iterations)
            const double desiredAccuracy = 1e-12;
            // Decremented in the loop test before comparison, so at most 19 passes run. Leaving
            // the loop with the counter at 0 signals no convergence.
            int maximumIterations = 20;
            // The loop stops once lambda changes by no more than 1e-12 between passes. The
            // starting value of 2π for previousLambda only ensures that the first pass runs.
            while ((Math.Abs(lambda - previousLambda) > desiredAccuracy) && (--maximumIterations > 0))
            {
                double sinLambda = Math.Sin(lambda);
                double cosLambda = Math.Cos(lambda);
                sinSigma = Math.Sqrt((cosU1 * sinLambda) * (cosU1 * sinLambda) +
                    (cosU0 * sinU1 - sinU0 * cosU1 * cosLambda) * (cosU0 * sinU1 - sinU0 * cosU1 * cosLambda));
                if (sinSigma == 0)
                {
                    return 0; // Coincident points
                }
                cosSigma = sinU0 * sinU1 + cosU0 * cosU1 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                // Azimuth of the geodesic at the equator, from sin α = cos U0·cos U1·sin λ / sin
                // σ.
                double alpha = Math.Asin(cosU0 * cosU1 * sinLambda / sinSigma);
                cosSquaredAlpha = Math.Cos(alpha) * Math.Cos(alpha);
                // cos 2σm, the midpoint term used by both the lambda update and the distance
                // series.
                cos2SigmaM = cosSigma - 2 * sinU0 * sinU1 / cosSquaredAlpha;
                double C = flattening / 16 * cosSquaredAlpha * (4 + flattening * (4 - 3 * cosSquaredAlpha));
                // Saved before the update so the loop test compares consecutive values.
                previousLambda = lambda;
                lambda = L + (1 - C) * flattening *
                    Math.Sin(alpha) * (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
            }

            if (maximumIterations == 0)
            {
                return double.NaN; // Formula failed to converge
            }

            // This is u² = cos²α·(a²−b²)/b². For the WGS84 axes, (a²−b²)/b² is about 0.00674, so
            // u² stays below that value.
            double uSquared = cosSquaredAlpha * (semiMajorAxis * semiMajorAxis - semiMinorAxis * semiMinorAxis) / (semiMinorAxis * semiMinorAxis);
            // A and B are series in u². With u² below about 0.00674, A stays between 1 and about
            // 1.0017, and B stays below about 0.0017.
            double A = 1 + uSquared / 16384 * (4096 + uSquared * (-768 + uSquared * (320 - 175 * uSquared)));
            double B = uSquared / 1024 * (256 + uSquared * (-128 + uSquared * (74 - 47 * uSquared)));
            // Correction subtracted from the arc σ before scaling.
            double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 *
                (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            // Distance in metres: b·A·(σ − Δσ).
            return semiMinorAxis * A * (sigma - deltaSigma);
        }

        #region Extent calculations
        private void _ExpandExtent(IRectangle extent, WellKnownPoint wkPoint)
        {
            _ExpandExtent(extent, wkPoint.Point);
        }

        /// <summary>
        /// Grows the extent by each member point in turn.
        /// </summary>
        private void _ExpandExtent(IRectangle extent, WellKnownMultiPoint multiPoint)
        {
            foreach (WellKnownPoint point in multiPoint.Points)
            {
                _ExpandExtent(extent, point);
            }
        }

        private void _ExpandExtent(IRectangle extent, WellKnownLineString line)
        {
            _ExpandExtent(extent, line.Points);
        }

        /// <summary>
        /// Grows the extent by each line's points.
        /// </summary>
        private void _ExpandExtent(IRectangle extent, WellKnownMultiLineString multiLine)
        {
            foreach (WellKnownLineString line in multiLine.LineStrings)
            {
                _ExpandExtent(extent, line);
            }
        }

        /// <summary>
        /// Only the first ring is used; later rings are not visited.
        /// </summary>
        private void _ExpandExtent(IRectangle extent, WellKnownPolygon polygon)
        {
            if (polygon.LinearRings.Count > 0)
            {
                _ExpandExtent(extent, polygon.LinearRings[0].Points);
            }
        }

        private void _ExpandExtent(IRectangle extent, WellKnownMultiPolygon multiPolygon)
        {
            // Each polygon adds its first ring.
            foreach (WellKnownPolygon polygon in multiPolygon.Polygons)
            {
                _ExpandExtent(extent, polygon);
            }
        }

        private void _ExpandExtent(IRectangle extent, IList<Point> points)
        {
            foreach (Point point in points)
            {
                _ExpandExtent(extent, point);
            }
        }

        private void _ExpandExtent(IRectangle extent, Point p)
        {
            // Each coordinate grows the rectangle through ExpandToInclude.
            extent.ExpandToInclude(p.X, p.Y);
        }
        #endregion // Extent calculations
        #endregion // Private functions
    }
}
