/*
 * Checks Graph.Easing at, between and beyond its ends (positions -1 and 9 give the end values),
 * and ArrayUtil.Sort with a predicate that puts non-negative values first, in ascending order.
 */
using bririlin.unity.graph;
using bririlin.unity.util;
using Xunit;

namespace Program.Tests
{
    public class EasingAndSortTests
    {
        [Fact]
        public void Easing_without_edging_runs_straight_between_the_ends()
        {
            Assert.Equal(0, Graph.Easing(0, 255, 5, -1));
            // Two fifths of the way: 255 * 2 / 5 = 102.
            Assert.Equal(102, Graph.Easing(0, 255, 5, 2));
            Assert.Equal(255, Graph.Easing(0, 255, 5, 9));
        }

        [Fact]
        public void Sort_by_order_puts_marked_items_last_and_the_rest_ascending()
        {
            // Negative numbers stand for ghost teams: they go to the end.
            var teams = new System.Collections.Generic.List<int> { -1, 30, 10, -2, 20 };
            // The predicate orders no two negatives, so the expected -1 before -2 is their input
            // order.
            ArrayUtil.Sort(teams, (i0, a, i1, b) => a >= 0 && (b < 0 || a < b));
            Assert.Equal(new[] { 10, 20, 30, -1, -2 }, teams.ToArray());
        }
    }
}
