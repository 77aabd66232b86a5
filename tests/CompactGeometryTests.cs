/*
 * Checks CompactGeometry, which is built from Well-Known Binary and answers type, measures, extent
 * and text from it. It starts as an empty GeometryCollection and keeps its last good binary when
 * FromWKT is given text it cannot parse.
 */
using System;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class CompactGeometryTests
    {
        [Fact]
        public void AnswersFromItsBinaryAlone()
        {
            var compact = new CompactGeometry(new Geometry("POLYGON((0 0,1 0,1 1,0 1,0 0))").WellKnownBinary);
            Assert.Equal(GeometryType.Polygon, compact.Type);
            Assert.True(compact.IsPolygon);
            Assert.False(compact.IsLine);
            Assert.False(compact.IsPoint);
            Assert.Equal(1, compact.CalculateArea());
            Assert.Equal(4, compact.CalculateLength());
            // Geodesic results are in square metres and metres and are compared to three decimal
            // places.
            Assert.Equal(12391399902.071, compact.CalculateGeodesicArea(), 3);
            Assert.Equal(443770.917, compact.CalculateGeodesicLength(), 3);
            Assert.Equal(new Rectangle(0, 1, 1, 0), compact.GetExtent());
            Assert.Equal("POLYGON ((0 0,1 0,1 1,0 1,0 0))", compact.ToWKT());

            // Multi types count too: a MultiLineString is a line and a MultiPoint a point.
            compact.FromWKT("MULTILINESTRING((0 0,1 1))");
            Assert.True(compact.IsLine);
            compact.FromWKT("MULTIPOINT(0 0)");
            Assert.True(compact.IsPoint);
        }

        [Fact]
        public void StartsEmptyAndKeepsItsBinaryWhenTextFails()
        {
            var compact = new CompactGeometry();
            Assert.True(compact.IsEmpty());
            Assert.Equal(GeometryType.GeometryCollection, compact.Type);

            compact.FromWKT("POINT(1 2)");
            // The failed parse leaves the earlier point in place, as the next assert shows.
            Assert.ThrowsAny<Exception>(() => compact.FromWKT("POINT(x y)"));
            Assert.Equal("POINT (1 2)", compact.ToWKT());
        }
    }
}
