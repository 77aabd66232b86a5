/*
 * Checks the three type converters, whose tables are static and filled before an instance is made.
 * CoordinateSystemConverter offers the caller's systems sorted by name and finds one by exact
 * name, then by case-insensitive prefix. ItemEumConverter keeps the table from its first
 * FillCollection call, while UnitEumConverter replaces its table on each call.
 */
using System.Collections.Generic;
using System.Linq;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class ConverterTests
    {
        private class CoordinateSystem : ICoordinateSystem
        {
            public string Name { get; set; }
        }

        private class CoordinateSystemList : List<ICoordinateSystem>, ICoordinateSystemList
        {
        }

        [Fact]
        public void CoordinateSystemsAreOfferedByNameAndFoundExactlyThenByPrefix()
        {
            var list = new CoordinateSystemList();
            // The names are added out of order and mix case, so both the sort and the
            // case-insensitive prefix search below show.
            foreach (string name in new[] { "WGS 84 / UTM zone 32N", "ETRS89", "wgs 84", "WGS 84 / UTM zone 32" })
            {
                list.Add(new CoordinateSystem { Name = name });
            }
            CoordinateSystemConverter.SetCoordSysConverter(list);
            var converter = new CoordinateSystemConverter();

            Assert.Equal(new[] { "ETRS89", "wgs 84", "WGS 84 / UTM zone 32", "WGS 84 / UTM zone 32N" },
                converter.GetStandardValues().Cast<ICoordinateSystem>().Select(cs => cs.Name));
            // Sorting for GetStandardValues leaves the caller's list in its own order, so ETRS89
            // is still at index 1.
            Assert.Equal("ETRS89", list[1].Name);
            Assert.Same(list[0], converter.ConvertFrom("WGS 84 / UTM zone 32N"));
            // An exact name wins over a longer name it is a prefix of: list[3], not list[0].
            Assert.Same(list[3], converter.ConvertFrom("WGS 84 / UTM zone 32"));
            // With no exact match, "WGS" is taken as a prefix regardless of case, and the first
            // name in sorted order, "wgs 84", is returned.
            Assert.Same(list[2], converter.ConvertFrom("WGS"));
            Assert.Null(converter.ConvertFrom("NAD27"));
            Assert.Equal("ETRS89", converter.ConvertToString(list[1]));
            Assert.Equal(string.Empty, converter.ConvertToString(null));
        }

        [Fact]
        public void ItemConverterKeepsItsFirstTable()
        {
            // The second call is ignored, so the converter still holds 10 and 20 only, and
            // "Rainfall" converts to 0.
            ItemEumConverter.FillCollection(new Dictionary<int, string> { { 10, "Water level" }, { 20, "Discharge" } });
            ItemEumConverter.FillCollection(new Dictionary<int, string> { { 30, "Rainfall" } });
            var converter = new ItemEumConverter();

            Assert.Equal(new[] { 10, 20 }, converter.GetStandardValues().Cast<int>());
            Assert.Equal(20, converter.ConvertFrom("Discharge"));
            Assert.Equal(0, converter.ConvertFrom("Rainfall"));
            Assert.Equal("Discharge", converter.ConvertToString(20));
            // A code missing from the table gives the text of the first entry, "Water level".
            Assert.Equal("Water level", converter.ConvertToString(99));
        }

        [Fact]
        public void UnitConverterReplacesItsTable()
        {
            UnitEumConverter.FillCollection(new Dictionary<int, string> { { 1, "meter" }, { 2, "feet" } });
            UnitEumConverter.FillCollection(new Dictionary<int, string> { { 3, "m^3/s" }, { 4, "l/s" } });
            var converter = new UnitEumConverter();

            Assert.Equal(new[] { 3, 4 }, converter.GetStandardValues().Cast<int>());
            Assert.Equal(4, converter.ConvertFrom("l/s"));
            Assert.Equal(0, converter.ConvertFrom("meter"));
            Assert.Equal("l/s", converter.ConvertToString(4));
            Assert.Equal("m^3/s", converter.ConvertToString(""));
            Assert.Equal(string.Empty, converter.ConvertToString(null));
        }
    }
}
