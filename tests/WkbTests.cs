/*
 * Checks Geometry's Well-Known Binary side. It covers round trips from binary to text, and
 * Geometry.Create choosing CompactGeometry for a small binary and Geometry for a larger one. It
 * covers the default type for an empty binary and fixed-size or editable point lists from
 * ToWellKnownGeometry. Big-endian input is read without changing the caller's array, and a corrupt
 * count or an unknown type code throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class WkbTests
    {
        private static byte[] LineBinary(int pointCount)
        {
            // A line of pointCount points along x from 0, so its length is pointCount minus 1.
            return new WellKnownLineString(Enumerable.Range(0, pointCount).Select(i => new Point(i, 0)).ToList()).ToBinary();
        }

        [Fact]
        public void ReadsWritesAndCreatesFromBinary()
        {
            byte[] wkb = new Geometry("POLYGON((0 0,4 0,4 3,0 0))").WellKnownBinary;
            Assert.Equal("POLYGON ((0 0,4 0,4 3,0 0))", new Geometry(wkb).ToWKT());

            // 62 points give a CompactGeometry and 64 give a Geometry, so the switch lies between
            // these two sizes.
            IGeometry small = Geometry.Create(LineBinary(62));
            IGeometry large = Geometry.Create(LineBinary(64));
            Assert.IsType<CompactGeometry>(small);
            Assert.IsType<Geometry>(large);
            Assert.Equal(61, small.CalculateLength(), 9);
            Assert.Equal(63, large.CalculateLength(), 9);

            var polygon = (WellKnownPolygon)Geometry.ToWellKnownGeometry(wkb, false);
            Assert.Equal(new Point(4, 3), polygon.LinearRings[0].Points[2]);
        }

        [Fact]
        public void CreateWithDefaultTypeKeepsTheTypeOfAnEmptyBinary()
        {
            // new Geometry() gives an empty binary, and the default type is used for it; a
            // non-empty line binary keeps its own LineString type.
            IGeometry empty = Geometry.Create(new Geometry().WellKnownBinary, GeometryType.Polygon);
            Assert.Equal(GeometryType.Polygon, empty.Type);
            Assert.Equal("POLYGON EMPTY", empty.ToWKT());
            Assert.Equal(GeometryType.LineString, Geometry.Create(LineBinary(2), GeometryType.Polygon).Type);
        }

        [Fact]
        public void OnlyAnEditableConversionLetsTheCallerChangeThePoints()
        {
            IGeometry geometry = new Geometry("LINESTRING(0 0,1 1)");
            var editable = (WellKnownLineString)Geometry.ToWellKnownGeometry(geometry, true);
            editable.Points.Add(new Point(2, 0));
            Assert.Equal("LINESTRING (0 0,1 1,2 0)", editable.ToString());

            var fixedSize = (WellKnownLineString)Geometry.ToWellKnownGeometry(geometry, false);
            Assert.Throws<NotSupportedException>(() => fixedSize.Points.Add(new Point(2, 0)));
        }

        [Fact]
        public void BigEndianBinaryIsReadWithoutChangingTheCallersArray()
        {
            // Byte order 0 is big-endian, followed by type 2 and a count of 2 as four big-endian
            // bytes each; the doubles are reversed to match.
            var bytes = new List<byte> { 0, 0, 0, 0, 2, 0, 0, 0, 2 };
            foreach (double c in new double[] { 0, 0, 3, 4 })
            {
                bytes.AddRange(BitConverter.GetBytes(c).Reverse());
            }
            byte[] wkb = bytes.ToArray();
            byte[] copy = (byte[])wkb.Clone();

            var geometry = new Geometry(wkb);
            Assert.Equal(GeometryType.LineString, geometry.Type);
            Assert.Equal("LINESTRING (0 0,3 4)", geometry.ToWKT());
            Assert.Equal(5, geometry.CalculateLength());
            Assert.Equal("LINESTRING (0 0,3 4)", Geometry.ToWellKnownGeometry(wkb, false).ToString());
            // The caller's array is unchanged after all the reads, so reading does not swap its
            // bytes in place.
            Assert.Equal(copy, wkb);
        }

        [Fact]
        public void CorruptCountOrUnknownTypeCodeThrows()
        {
            byte[] corrupt = LineBinary(2);
            // Bytes 5 to 8 hold the point count, and 100000 points cannot fit in the buffer.
            BitConverter.GetBytes(100000u).CopyTo(corrupt, 5);
            Assert.Throws<ArgumentException>(() => Geometry.ToWellKnownGeometry(corrupt, false));
            Assert.Throws<ArgumentException>(() => new Geometry(corrupt).CalculateLength());

            byte[] unknown = LineBinary(2);
            // Bytes 1 to 4 hold the type code, and 99 is not a supported code.
            BitConverter.GetBytes(99u).CopyTo(unknown, 1);
            Assert.Equal("Encountered unsupported geometry type code (99) when parsing buffer.",
                Assert.Throws<NotSupportedException>(() => Geometry.ToWellKnownGeometry(unknown, false)).Message);
        }
    }
}
