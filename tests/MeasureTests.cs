using System;
using LANNOLOR.Solutions.GISManager.Common;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class MeasureTests
    {
        [Fact]
        public void PlanarAndGeodesicMeasuresAreKeptApartInEitherOrder()
        {
            var line = new Geometry("LINESTRING(0 0,1 1)");
            Assert.Equal(Math.Sqrt(2), line.CalculateLength(), 12);
            Assert.Equal(156899.568, line.CalculateGeodesicLength(), 3);
            Assert.Equal(Math.Sqrt(2), line.CalculateLength(), 12);

            var square = new Geometry("POLYGON((0 0,1 0,1 1,0 1,0 0))");
            Assert.Equal(12391399902.071, square.CalculateGeodesicArea(), 3);
            Assert.Equal(1, square.CalculateArea());
            Assert.Equal(12391399902.071, square.CalculateGeodesicArea(), 3);
        }
    }
}
