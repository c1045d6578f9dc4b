/*
 * Uses xUnit to check two things: that ImpObservableCollection passes the added or removed items
 * to its events once the collection has changed, and that GeometryIntersection.IntersectionOf
 * separates crossing or touching segments from segments that are apart or parallel. Each test
 * builds its own inputs and shares no state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utils;
using Xunit;

namespace PlannerModel.Tests
{
    public class ImpObservableCollectionTests
    {
        [Fact]
        public void AddRemoveAndClearRaiseTheirItems()
        {
            ImpObservableCollection<string> collection = new ImpObservableCollection<string>();
            List<string> added = new List<string>();
            List<string> removed = new List<string>();
            // Count is read inside the ItemsAdded handler, so it shows whether the new item was
            // already in the collection when the event fired.
            int countSeen = 0;
            collection.ItemsAdded += (s, e) =>
            {
                added.AddRange(e.Items.Cast<string>());
                countSeen = collection.Count;
            };
            collection.ItemsRemoved += (s, e) => removed.AddRange(e.Items.Cast<string>());

            collection.Add("a");
            collection.Add("b");
            collection.Add("c");
            collection.Remove("b");
            Assert.Equal(new[] { "a", "b", "c" }, added);
            // Raised after the change: connectors rely on Count less the added items being 0 on
            // the first add.
            Assert.Equal(3, countSeen);
            Assert.Equal(new[] { "b" }, removed);

            // Clear copies the remaining items in their order, "a" then "c", and passes them in
            // one event, so removed grows from "b" to b, a, c.
            collection.Clear();
            Assert.Equal(new[] { "b", "a", "c" }, removed);
        }
    }

    public class GeometryIntersectionTests
    {
        /// <summary>
        /// Builds line1 from the first four coordinates and line2 from the last four.
        /// </summary>
        static Intersection Of(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            return GeometryIntersection.IntersectionOf(new Line(new Point(x1, y1), new Point(x2, y2)), new Line(new Point(x3, y3), new Point(x4, y4)));
        }

        [Fact]
        public void CrossingAndTouchingSegmentsIntersect()
        {
            // The diagonals of a 10 by 10 square meet at (5, 5), where t and u are both 0.5. In
            // the second pair, (5, 0) ends the first segment and is the midpoint of the second,
            // giving t = 1 and u = 0.5, which still counts because the bounds are inclusive.
            Assert.Equal(Intersection.Intersecting, Of(0, 0, 10, 10, 0, 10, 10, 0));
            Assert.Equal(Intersection.Intersecting, Of(0, 0, 5, 0, 5, -5, 5, 5));
        }

        [Fact]
        public void ApartAndParallelSegmentsDoNot()
        {
            // The lines would cross at (5, 5), but t works out as -100 / -20 = 5, beyond the first
            // segment's end.
            Assert.Equal(Intersection.None, Of(0, 0, 1, 1, 0, 10, 10, 0));
            Assert.Equal(Intersection.None, Of(0, 0, 10, 0, 0, 5, 10, 5));
            // These segments are collinear and overlap from 5 to 10. The cross product is 0, so
            // the result is still None.
            Assert.Equal(Intersection.None, Of(0, 0, 10, 0, 5, 0, 20, 0));
        }
    }
}
