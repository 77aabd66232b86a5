/*
 * Checks ValueRange ordering by minimum then maximum, which rejects comparison with a non-range,
 * and checks its half-open Contains and its Overlaps.
 */
using System;
using System.Collections.Generic;
using LANNOLOR.Solutions.GISManager.Common;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class ValueRangeTests
    {
        private static ValueRange Range(double min, double max)
        {
            return new ValueRange { MinValue = min, MaxValue = max };
        }

        [Fact]
        public void SortsByMinimumThenMaximum()
        {
            var ranges = new List<ValueRange> { Range(2, 3), Range(1, 8), Range(1, 5) };
            ranges.Sort();
            Assert.Equal(new[] { "1 - 5", "1 - 8", "2 - 3" }, ranges.ConvertAll(r => r.ToString()));
            // Comparing with anything other than a range, here a string, throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Range(1, 2).CompareTo("1 - 2"));
        }

        [Fact]
        public void ContainsIsHalfOpenAndEqualBoundsHoldOneValue()
        {
            Assert.True(Range(0, 10).Contains(0));
            // Contains includes the minimum but not the maximum, except that a range with equal
            // bounds holds that one value.
            Assert.False(Range(0, 10).Contains(10));
            Assert.True(Range(3, 3).Contains(3));
            Assert.False(Range(3, 3).Contains(3.5));

            Assert.True(Range(0, 10).Overlaps(Range(5, 20)));
            Assert.True(Range(5, 20).Overlaps(Range(0, 10)));
            // Ranges that only touch at 10 do not overlap, while a one-value range inside does.
            Assert.False(Range(0, 10).Overlaps(Range(10, 20)));
            Assert.True(Range(0, 10).Overlaps(Range(4, 4)));
        }
    }
}
