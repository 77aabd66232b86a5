/*
 * Checks Geometry's measures. Planar area subtracts holes and sums parts, and length sums every
 * ring or line. Empty geometries give NaN for all four measures, and an unclosed ring throws only
 * when an area is asked for. Planar and geodesic results do not overwrite each other in either
 * order, and a new binary or text clears earlier results and the extent.
 */
using System;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class MeasureTests
    {
        [Fact]
        public void PlanarAreaSubtractsHolesAndSumsParts()
        {
            var polygon = new Geometry("POLYGON((0 0,10 0,10 10,0 10,0 0),(2 2,2 4,4 4,4 2,2 2))");
            // The outer square of 10 by 10 is 100 and the 2 by 2 hole takes 4, giving 96; length
            // counts both rings, 40 plus 8.
            Assert.Equal(96, polygon.CalculateArea());
            Assert.Equal(48, polygon.CalculateLength());

            var multi = new Geometry("MULTIPOLYGON(((0 0,2 0,2 2,0 2,0 0)),((5 5,6 5,6 6,5 6,5 5)))");
            // Parts add: 2 by 2 plus 1 by 1 is 5, and perimeters 8 and 4 give 12.
            Assert.Equal(5, multi.CalculateArea());
            Assert.Equal(12, multi.CalculateLength());

            Assert.Equal(0, new Geometry("MULTILINESTRING((0 0,3 4),(0 0,0 1))").CalculateArea());
            // Lines have no area; their length sums each part, 5 for 0 0 to 3 4 and 1 for the
            // second.
            Assert.Equal(6, new Geometry("MULTILINESTRING((0 0,3 4),(0 0,0 1))").CalculateLength());
            Assert.Equal(0, new Geometry("POINT(1 1)").CalculateArea());
            Assert.Equal(0, new Geometry("MULTIPOINT(1 1,2 2)").CalculateLength());
        }

        [Fact]
        public void EmptyGeometryMeasuresNaN()
        {
            var empty = new Geometry("POLYGON EMPTY");
            Assert.Equal(double.NaN, empty.CalculateArea());
            Assert.Equal(double.NaN, empty.CalculateLength());
            Assert.Equal(double.NaN, empty.CalculateGeodesicArea());
            Assert.Equal(double.NaN, empty.CalculateGeodesicLength());
        }

        [Fact]
        public void UnclosedRingThrowsWithTheResourceText()
        {
            // The ring ends at 0 2, not at its start 0 0; building the geometry succeeds, and only
            // the area calls throw.
            var open = new Geometry("POLYGON((0 0,1 0,1 1,0 2))");
            string expected = "Polygon not closed when reading WKT string. End point:0 2 does not equal start point 0 0.";
            Assert.Equal(expected, Assert.Throws<ArgumentException>(() => open.CalculateArea()).Message);
            Assert.Equal(expected, Assert.Throws<ArgumentException>(() => open.CalculateGeodesicArea()).Message);
        }

        [Fact]
        public void PlanarAndGeodesicMeasuresAreKeptApartInEitherOrder()
        {
            var line = new Geometry("LINESTRING(0 0,1 1)");
            // The planar length of the diagonal is the square root of 2, and it must still be so
            // after the geodesic length has been asked for.
            Assert.Equal(Math.Sqrt(2), line.CalculateLength(), 12);
            Assert.Equal(156899.568, line.CalculateGeodesicLength(), 3);
            Assert.Equal(Math.Sqrt(2), line.CalculateLength(), 12);

            var square = new Geometry("POLYGON((0 0,1 0,1 1,0 1,0 0))");
            Assert.Equal(12391399902.071, square.CalculateGeodesicArea(), 3);
            Assert.Equal(1, square.CalculateArea());
            Assert.Equal(12391399902.071, square.CalculateGeodesicArea(), 3);
        }

        [Fact]
        public void GeodesicMeasuresSubtractHolesAndSumParts()
        {
            var withHole = new Geometry("POLYGON((0 0,2 0,2 2,0 2,0 0),(0 0,1 0,1 1,0 1,0 0))");
            var multi = new Geometry("MULTIPOLYGON(((0 0,1 0,1 1,0 1,0 0)),((0 0,1 0,1 1,0 1,0 0)))");
            double square = new Geometry("POLYGON((0 0,1 0,1 1,0 1,0 0))").CalculateGeodesicArea();
            double big = new Geometry("POLYGON((0 0,2 0,2 2,0 2,0 0))").CalculateGeodesicArea();
            Assert.Equal(big - square, withHole.CalculateGeodesicArea(), 3);
            Assert.Equal(2 * square, multi.CalculateGeodesicArea(), 3);
            // One degree of longitude along the equator; a line between two equal points measures
            // 0.
            Assert.Equal(111319.491, new Geometry("LINESTRING(0 0,1 0)").CalculateGeodesicLength(), 3);
            Assert.Equal(0, new Geometry("LINESTRING(5 5,5 5)").CalculateGeodesicLength());
        }

        [Fact]
        public void NewBinaryClearsTheCachedMeasuresAndExtent()
        {
            var geometry = new Geometry("LINESTRING(0 0,3 4)");
            Assert.Equal(5, geometry.CalculateLength());
            Assert.Equal(4, geometry.GetExtent().UpperRightPoint.Y);
            // Setting WellKnownBinary drops the length 5 and the extent found before, so the
            // doubled line now gives 10 and a top of 8.
            geometry.WellKnownBinary = new Geometry("LINESTRING(0 0,6 8)").WellKnownBinary;
            Assert.Equal(10, geometry.CalculateLength());
            Assert.Equal(8, geometry.GetExtent().UpperRightPoint.Y);
            // FromWKT clears them as well; the polygon's length is its perimeter, 4.
            geometry.FromWKT("POLYGON((0 0,1 0,1 1,0 1,0 0))");
            Assert.Equal(GeometryType.Polygon, geometry.Type);
            Assert.Equal(4, geometry.CalculateLength());
        }

        [Fact]
        public void ExtentBoundsEveryPartAndIsEmptyForAnEmptyGeometry()
        {
            IRectangle extent = new Geometry("MULTILINESTRING((1 -2,3 4),(-5 0,0 7))").GetExtent();
            // Rectangle takes left, right, top and bottom: x spans -5 to 3 and y spans -2 to 7
            // over both parts.
            Assert.Equal(new Rectangle(-5, 3, 7, -2), extent);

            Assert.True(new Geometry("LINESTRING EMPTY").GetExtent().IsEmpty());
        }
    }
}
