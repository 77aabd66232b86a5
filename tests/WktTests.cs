/*
 * Checks Geometry's Well-Known Text. Each supported type is read and written back with a space
 * after the keyword and no spaces after commas, then re-read to the same binary. Empty, null and
 * blank text give empty geometries, while unknown or malformed text throws.
 */
using System;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class WktTests
    {
        /// <summary>
        /// Input may use exponents, spaces after commas and lower case; MultiPoint members are
        /// written in parentheses in both cases shown.
        /// </summary>
        [Theory]
        [InlineData("POINT(1.5 -2e3)", "POINT (1.5 -2000)", GeometryType.Point)]
        [InlineData("LINESTRING(0 0, 1 1, 2 0)", "LINESTRING (0 0,1 1,2 0)", GeometryType.LineString)]
        [InlineData("POLYGON((0 0,10 0,10 10,0 10,0 0),(2 2,4 2,4 4,2 4,2 2))", "POLYGON ((0 0,10 0,10 10,0 10,0 0),(2 2,4 2,4 4,2 4,2 2))", GeometryType.Polygon)]
        [InlineData("MULTIPOINT(1 2,3 4)", "MULTIPOINT ((1 2),(3 4))", GeometryType.MultiPoint)]
        [InlineData("multipoint((1 2),(3 4))", "MULTIPOINT ((1 2),(3 4))", GeometryType.MultiPoint)]
        [InlineData("MULTILINESTRING((0 0,1 1),(2 2,3 3))", "MULTILINESTRING ((0 0,1 1),(2 2,3 3))", GeometryType.MultiLineString)]
        [InlineData("MULTIPOLYGON(((0 0,2 0,2 2,0 2,0 0)),((5 5,6 5,6 6,5 6,5 5),(5.2 5.2,5.4 5.2,5.4 5.4,5.2 5.2)))", "MULTIPOLYGON (((0 0,2 0,2 2,0 2,0 0)),((5 5,6 5,6 6,5 6,5 5),(5.2 5.2,5.4 5.2,5.4 5.4,5.2 5.2)))", GeometryType.MultiPolygon)]
        public void ReadsAndWritesEachType(string wkt, string expected, GeometryType type)
        {
            var geometry = new Geometry(wkt);
            Assert.Equal(type, geometry.Type);
            Assert.Equal(expected, geometry.ToWKT());

            var again = new Geometry();
            again.FromWKT(geometry.ToWKT());
            // Reading the written text back must give the same bytes as the first read.
            Assert.Equal(geometry.WellKnownBinary, again.WellKnownBinary);
        }

        [Theory]
        [InlineData("MultiPolygon Empty", GeometryType.MultiPolygon, "MULTIPOLYGON EMPTY")]
        [InlineData("GEOMETRYCOLLECTION EMPTY", GeometryType.GeometryCollection, "GEOMETRYCOLLECTION EMPTY")]
        [InlineData(null, GeometryType.GeometryCollection, "GEOMETRYCOLLECTION EMPTY")]
        [InlineData("  ", GeometryType.GeometryCollection, "GEOMETRYCOLLECTION EMPTY")]
        public void EmptyNullAndBlankTextGiveAnEmptyGeometryOfTheirType(string wkt, GeometryType type, string expected)
        {
            // Null and blank text both give an empty GeometryCollection.
            var geometry = new Geometry(wkt);
            Assert.True(geometry.IsEmpty());
            Assert.Equal(type, geometry.Type);
            Assert.Equal(expected, geometry.ToWKT());
        }

        [Fact]
        public void UnknownOrMalformedTextThrows()
        {
            Assert.Equal("Unsupported geometry type 'CIRCLE(0 0,1)' specified.",
                Assert.Throws<NotSupportedException>(() => new Geometry("CIRCLE(0 0,1)")).Message);
            // A collection with members is refused although an empty one is read, and the message
            // names the type rather than the text.
            Assert.Equal("Unsupported geometry type 'GeometryCollection' specified.",
                Assert.Throws<NotSupportedException>(() => new Geometry("GEOMETRYCOLLECTION(POINT(1 2))")).Message);
            // Two coordinate pairs in a point throw a plain Exception with the text "Invalid
            // geometry."
            Assert.Equal("Invalid geometry.", Assert.Throws<Exception>(() => new Geometry("POINT(1 2,3 4)")).Message);
            // A polygon whose points lack the inner ring parentheses throws the same exception
            // type.
            Assert.Throws<Exception>(() => new Geometry("POLYGON(0 0,1 0,1 1,0 0)"));
        }
    }
}
