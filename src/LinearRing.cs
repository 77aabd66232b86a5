using System;
using System.Collections.Generic;
using System.Text;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// This class represents a linear ring of vertices.
    /// </summary>
    public class LinearRing
    {
        #region Private members

        /// <summary>
        /// Backing store for the Points property.
        /// </summary>
        private IList<Point> _points;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public LinearRing()
        {
            _points = new List<Point>();
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="points">
        /// List of points in the linear ring
        /// </param>
        public LinearRing(IList<Point> points)
        {
            _points = points;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets a list of all the points in the linear ring
        /// </summary>
        public IList<Point> Points
        {
            get { return _points; }
        }

        #endregion

        #region Public members

        /// <summary>
        /// Returns the WKT string representation of a linear ring.
        /// </summary>
        /// <returns>
        /// The WKT string representation of the <see cref="LinearRing"/>
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            AppendString(sb);
            return sb.ToString();
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Byte count of ToBinary output: a 4-byte count plus each point's own length (16 bytes,
        /// or 24 with Z), e.g. 5 two-coordinate points give 4 + 80 = 84.
        /// </summary>
        internal int ByteLength
        {
            get
            {
                int length = 4;
                foreach (Point p in _points)
                {
                    length += p.ByteLength;
                }
                return length;
            }
        }

        /// <summary>
        /// Layout is a UInt32 point count followed by each point's bytes, in the machine's byte
        /// order from BitConverter.
        /// </summary>
        internal byte[] ToBinary()
        {
            List<byte> buffer = new List<byte>(ByteLength);
            buffer.AddRange(BitConverter.GetBytes((UInt32)_points.Count));

            foreach (Point p in _points)
            {
                buffer.AddRange(p.ToBinary());
            }

            return buffer.ToArray();
        }

        /// <summary>
        /// Writes "(x y,x y,...)" with no type keyword, or EMPTY for no points, so it can sit
        /// inside a polygon's WKT. The ring is not closed or checked here.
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

        #endregion
    }
}
