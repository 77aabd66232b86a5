/*
 * Checks Rectangle, built from left, right, top and bottom. Its four corner points share
 * coordinates, so moving one corner moves the corners on that side, and Scale, Shift and
 * ExpandToInclude act on all four at once. An empty rectangle takes the first extent it is grown
 * by, and corner change events stop after Dispose.
 */
using System;
using System.Collections.Generic;
using LANNOLOR.Solutions.GISManager.Common;
using Xunit;

namespace LANNOLOR.Solutions.GISManager.Common.Tests
{
    public class RectangleTests
    {
        /// <summary>
        /// Each corner is checked by its two shared coordinates: left and right give x, bottom and
        /// top give y.
        /// </summary>
        private static void AssertCorners(Rectangle rectangle, double left, double bottom, double right, double top)
        {
            Assert.Equal(new Point(left, bottom), rectangle.LowerLeftPoint);
            Assert.Equal(new Point(right, bottom), rectangle.LowerRightPoint);
            Assert.Equal(new Point(left, top), rectangle.UpperLeftPoint);
            Assert.Equal(new Point(right, top), rectangle.UpperRightPoint);
        }

        [Fact]
        public void CornersStayLinkedThroughEachChange()
        {
            var rectangle = new Rectangle(0, 10, 10, 0);
            AssertCorners(rectangle, 0, 0, 10, 10);
            Assert.True(rectangle.Contains(new Point(10, 5)));
            Assert.False(rectangle.Contains(new Point(10.5, 5)));
            Assert.Equal("POLYGON((0 0,0 10,10 10,10 0,0 0))", rectangle.ToWKT());

            // Scale 2 doubles width and height about the centre 5 5, giving 20 wide from -5 to 15;
            // 0.5 brings it back.
            rectangle.Scale(2);
            AssertCorners(rectangle, -5, -5, 15, 15);
            rectangle.Scale(0.5);
            AssertCorners(rectangle, 0, 0, 10, 10);

            rectangle.Shift(3, -2);
            AssertCorners(rectangle, 3, -2, 13, 8);
            rectangle.Shift(-3, 2);
            AssertCorners(rectangle, 0, 0, 10, 10);

            rectangle.ExpandToInclude(20, -4);
            AssertCorners(rectangle, 0, -4, 20, 10);
            rectangle.ExpandToInclude(new Point(-1, 12));
            AssertCorners(rectangle, -1, -4, 20, 12);
            rectangle.ExpandToInclude(new Rectangle(-7, 1, 30, 2));
            AssertCorners(rectangle, -7, -4, 20, 30);

            // Changing one corner's x updates the other corner on that side, so both right corners
            // move to 25.
            rectangle.UpperRightPoint.X = 25;
            AssertCorners(rectangle, -7, -4, 25, 30);
            // Setting the bottom to 40, above the top at 30, pulls the top up to 40 as well,
            // leaving zero height rather than a reversed rectangle.
            rectangle.LowerLeftPoint.Y = 40;
            AssertCorners(rectangle, -7, 40, 25, 40);
        }

        [Fact]
        public void EmptyRectangleTakesTheFirstExtentItIsExpandedBy()
        {
            var rectangle = new Rectangle(0, 1, 1, 0);
            rectangle.SetEmpty();
            Assert.True(rectangle.IsEmpty());
            Assert.False(rectangle.Contains(new Point(0, 0)));
            // Scaling and shifting an empty rectangle leave it empty.
            rectangle.Scale(2);
            rectangle.Shift(1, 1);
            Assert.True(rectangle.IsEmpty());
            // The first extent is taken as it is, not merged with the corners held before
            // SetEmpty.
            rectangle.ExpandToInclude(new Rectangle(1, 2, 3, 0));
            AssertCorners(rectangle, 1, 0, 2, 3);

            rectangle.SetEmpty();
            // A single point gives a rectangle of zero size that no longer counts as empty.
            rectangle.ExpandToInclude(4, 5);
            AssertCorners(rectangle, 4, 5, 4, 5);
            Assert.False(rectangle.IsEmpty());
        }

        [Fact]
        public void NegativeScaleThrowsWithTheResourceText()
        {
            var rectangle = new Rectangle(0, 10, 10, 0);
            Assert.Equal("Negative value for fraction not permitted.",
                Assert.Throws<ArgumentException>(() => rectangle.Scale(-0.5)).Message);
            // The throw happens before any change, so the corners are as they were.
            AssertCorners(rectangle, 0, 0, 10, 10);
        }

        [Fact]
        public void CloneIsEqualButIndependent()
        {
            var rectangle = new Rectangle(0, 10, 10, 0);
            var clone = (Rectangle)rectangle.Clone();
            Assert.True(rectangle.Equals(clone));
            // Shifting the clone leaves the original's corners where they were.
            clone.Shift(1, 0);
            Assert.False(rectangle.Equals(clone));
            AssertCorners(rectangle, 0, 0, 10, 10);
        }

        [Fact]
        public void CornerChangesAreAnnouncedUntilDisposed()
        {
            var rectangle = new Rectangle(0, 10, 10, 0);
            var events = new List<string>();
            rectangle.PropertyChanging += (s, e) => events.Add("changing " + e.PropertyName);
            rectangle.PropertyChanged += (s, e) => events.Add("changed " + e.PropertyName);

            rectangle.LowerLeftPoint.X = -1;
            // Moving the lower left x also moves the upper left corner, so its event falls between
            // the opening and closing LowerLeftPoint events.
            Assert.Equal("changing LowerLeftPoint", events[0]);
            Assert.Contains("changed UpperLeftPoint", events);
            Assert.Equal("changed LowerLeftPoint", events[events.Count - 1]);

            rectangle.Dispose();
            events.Clear();
            rectangle.LowerLeftPoint.X = -2;
            Assert.Empty(events);
            // After Dispose no events fire and the corners are no longer linked, so the upper left
            // x keeps -1.
            Assert.Equal(-1, rectangle.UpperLeftPoint.X);
        }
    }
}
