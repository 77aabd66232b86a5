/*
 * Checks the WellKnown geometry classes built in code from points. It covers their text form, and
 * it checks that ByteLength matches the binary ToBinary writes, including with Z values. It also
 * checks that ToGeometry gives a Geometry whose measures and text agree.
 */
using System.Collections.Generic;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class WellKnownGeometryTests
    {
        /// <summary>
        /// A closed square ring from min min to max max, with its first point repeated at the end.
        /// </summary>
        private static LinearRing Ring(double min, double max)
        {
            return new LinearRing(new List<Point> { new Point(min, min), new Point(max, min), new Point(max, max), new Point(min, max), new Point(min, min) });
        }

        [Fact]
        public void BuiltGeometriesWriteTextAndBinary()
        {
            // A 10 by 10 shell with a 2 by 2 hole, so the area below is 96.
            var polygon = new WellKnownPolygon(Ring(0, 10), new List<LinearRing> { Ring(2, 4) });
            Assert.Equal("POLYGON ((0 0,10 0,10 10,0 10,0 0),(2 2,4 2,4 4,2 4,2 2))", polygon.ToString());
            Assert.Equal(polygon.ByteLength, polygon.ToBinary().Length);
            IGeometry geometry = polygon.ToGeometry();
            Assert.Equal(96, geometry.CalculateArea());
            Assert.Equal(polygon.ToString(), geometry.ToWKT());

            var line = new WellKnownLineString(new List<Point> { new Point(0, 0), new Point(3, 4) });
            // An empty line string is written as EMPTY inside the multi line string and adds
            // nothing to the length of 5.
            var multiLine = new WellKnownMultiLineString(new List<WellKnownLineString> { line, new WellKnownLineString() });
            Assert.Equal("MULTILINESTRING ((0 0,3 4),EMPTY)", multiLine.ToString());
            Assert.Equal(5, multiLine.ToGeometry().CalculateLength());

            // These points carry Z; ByteLength must still match the written binary, both for a
            // ring and for a line.
            var zPoints = new List<Point> { new Point(0, 0, 1), new Point(1, 0, 1), new Point(1, 1, 1), new Point(0, 0, 1) };
            var zPolygon = new WellKnownPolygon(new LinearRing(zPoints));
            Assert.Equal(zPolygon.ByteLength, zPolygon.ToBinary().Length);
            var zLine = new WellKnownLineString(zPoints);
            Assert.Equal(zLine.ByteLength, zLine.ToBinary().Length);

            var multiPoint = new WellKnownMultiPoint(new List<WellKnownPoint> { new WellKnownPoint(1, 2), new WellKnownPoint(new Point(3, 4)) });
            Assert.Equal("MULTIPOINT ((1 2),(3 4))", multiPoint.ToString());
            Assert.Equal(multiPoint.ByteLength, multiPoint.ToBinary().Length);
            Assert.Equal(GeometryType.MultiPoint, multiPoint.ToGeometry().Type);

            var multiPolygon = new WellKnownMultiPolygon(new List<WellKnownPolygon> { polygon, new WellKnownPolygon(Ring(20, 21)) });
            // 96 from the holed polygon plus 1 from the unit square.
            Assert.Equal(97, multiPolygon.ToGeometry().CalculateArea());

            var collection = new WellKnownGeometryCollection(new List<WellKnownGeometry> { new WellKnownPoint(1, 2), line });
            Assert.Equal("GEOMETRYCOLLECTION (POINT (1 2),LINESTRING (0 0,3 4))", collection.ToString());
            Assert.Equal(collection.ByteLength, collection.ToBinary().Length);
            // A collection keeps its text through ToGeometry, though Geometry refuses collection
            // text with members in WktTests.
            Assert.Equal(collection.ToString(), collection.ToGeometry().ToWKT());
        }
    }
}
