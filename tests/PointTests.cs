/*
 * Checks Point. Change events fire before and after a coordinate changes but not when the value
 * stays the same, and equality compares Z as well. NaN coordinates never compare equal, and WKT
 * drops Z while ToString keeps it when set.
 */
using System.Collections.Generic;
using LANNOLOR.Solutions.GISManager.Common;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class PointTests
    {
        [Fact]
        public void ChangesAreAnnouncedBeforeAndAfterOnlyWhenTheValueDiffers()
        {
            var point = new Point(1, 2);
            var events = new List<string>();
            point.PropertyChanging += (s, e) => events.Add("changing " + e.PropertyName + " " + point.X);
            point.PropertyChanged += (s, e) => events.Add("changed " + e.PropertyName + " " + point.X);

            point.X = 5;
            point.X = 5;
            // A point built from two values raises no event when Z is set to NaN.
            point.Z = double.NaN;
            Assert.Equal(new[] { "changing X 1", "changed X 5" }, events);
        }

        [Fact]
        public void EqualityTextAndZ()
        {
            Assert.True(new Point(1, 2).Equals(new Point(1, 2)));
            // A point with Z of 0 is not equal to one built without Z.
            Assert.False(new Point(1, 2).Equals(new Point(1, 2, 0)));
            Assert.True(new Point(1, 2, 3).Equals((object)new Point(1, 2, 3)));
            Assert.False(new Point(1, 2).Equals("1 2"));
            // NaN coordinates make two points unequal even when they are built alike.
            Assert.False(new Point(double.NaN, 2).Equals(new Point(double.NaN, 2)));

            Assert.Equal("POINT(1.5 -2)", new Point(1.5, -2, 7).ToWKT());
            Assert.Equal("1.5 -2", new Point(1.5, -2).ToString());
            Assert.Equal("1.5 -2 7", new Point(1.5, -2, 7).ToString());
        }
    }
}
