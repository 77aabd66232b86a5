/*
 * Checks BaseFeature. It covers attribute values set and read by name or by position, and the copy
 * that AttributeValues hands out. It also covers the empty geometry of the declared type that a
 * feature starts with and falls back to on null, and the exception type and message of each
 * misuse.
 */
using System;
using System.Collections.Generic;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class BaseFeatureTests
    {
        [Fact]
        public void HoldsValuesByNameAndIndexAndAGeometryOfItsType()
        {
            IBaseFeature feature = new BaseFeature(GeometryType.Polygon, new[] { "Name", "Depth" });
            feature.Id = 7;
            feature["Name"] = "Lake";
            // Index 1 is "Depth", the second name given to the constructor, so position and name
            // reach the same slot.
            feature[1] = 12.5;
            Assert.Equal(7, feature.Id);
            Assert.Equal("Lake", feature[0]);
            Assert.Equal(12.5, feature["Depth"]);

            // AttributeValues returns a copy, so writing into the array leaves the feature's own
            // value "Lake" unchanged.
            object[] values = feature.AttributeValues;
            values[0] = "changed";
            Assert.Equal("Lake", feature["Name"]);

            Assert.Equal(GeometryType.Polygon, feature.Geometry.Type);
            Assert.True(feature.Geometry.IsEmpty());
            feature.Geometry = new Geometry("POLYGON((0 0,1 0,1 1,0 1,0 0))");
            Assert.Equal(1, feature.Geometry.CalculateArea());
            // Assigning null does not leave the feature without a geometry; it gets an empty one
            // of the declared Polygon type again.
            feature.Geometry = null;
            Assert.Equal("POLYGON EMPTY", feature.Geometry.ToWKT());
        }

        [Fact]
        public void EachMisuseThrowsWithItsResourceText()
        {
            // Names that differ only in case count as duplicates here, yet the lookup below is
            // case-sensitive: "name" is not found for "Name".
            Assert.Equal("Specified list of attribute names is not unique.",
                Assert.Throws<ArgumentException>(() => new BaseFeature(GeometryType.Point, new[] { "Name", "NAME" })).Message);

            var feature = new BaseFeature(GeometryType.Point, new[] { "Name" });
            Assert.Equal("Geometry object is not of expected geometry type- expected geometry type 'Point', found 'LineString'.",
                Assert.Throws<ArgumentException>(() => feature.Geometry = new Geometry("LINESTRING(0 0,1 1)")).Message);
            Assert.Equal("Specified attribute name not found.",
                Assert.Throws<KeyNotFoundException>(() => feature["name"]).Message);
            Assert.Equal("Specified attribute name not found.",
                Assert.Throws<KeyNotFoundException>(() => feature["Other"] = 1).Message);
            Assert.Equal("Specified attribute index outside of valid range.",
                Assert.Throws<IndexOutOfRangeException>(() => feature[1]).Message);
            Assert.Equal("Specified attribute index outside of valid range.",
                Assert.Throws<IndexOutOfRangeException>(() => feature[-1] = 1).Message);
        }
    }
}
