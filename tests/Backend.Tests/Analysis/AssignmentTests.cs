using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Xunit;

namespace Backend.Tests.Analysis
{
    public class AssignmentTests
    {
        private static IEnumerable<int[]> Permutations(int n)
        {
            if (n == 0)
            {
                yield return new int[0];
                yield break;
            }
            foreach (var rest in Permutations(n - 1))
                for (int i = 0; i <= rest.Length; i++)
                {
                    var list = rest.ToList();
                    list.Insert(i, n - 1);
                    yield return list.ToArray();
                }
        }

        private static double Total(double[,] c, int[] assignment)
        {
            double sum = 0;
            for (int i = 0; i < assignment.Length; i++)
                sum += c[i, assignment[i]];
            return sum;
        }

        [Fact]
        public void HungarianAssignmentFindsTheLargestTotal()
        {
            var random = new Random(7);
            for (int n = 1; n <= 6; n++)
                for (int trial = 0; trial < 20; trial++)
                {
                    var c = new double[n, n];
                    for (int i = 0; i < n; i++)
                        for (int j = 0; j < n; j++)
                            c[i, j] = random.Next(0, 20) - (trial % 2 == 0 ? 0 : random.NextDouble() * 50);
                    var result = AssignmentUtils.HungarianAssignment(c);
                    Assert.Equal(n, result.Distinct().Count());
                    double best = Permutations(n).Max(p => Total(c, p));
                    Assert.Equal(best, Total(c, result), 6);
                }
        }

        [Fact]
        public void MatchPointsPairsNearestPointsAndLeavesTheSurplusUnmatched()
        {
            var a = new[] { new Point(0, 0), new Point(10, 0), new Point(20, 0) };
            var b = new[] { new Point(19, 1), new Point(1, 1) };

            Assert.Equal(new[] { 1, -1, 0 }, AssignmentUtils.MatchPoints(a, b));
            Assert.Equal(new[] { 2, 0 }, AssignmentUtils.MatchPoints(b, a));
        }

        [Fact]
        public void MatchPointsMinimisesTheTotalDistanceNotEachDistance()
        {
            // Greedy nearest matching would pair (0,0)-(1,0) and leave (2,0)-(-10,0): total 13.
            var a = new[] { new Point(0, 0), new Point(2, 0) };
            var b = new[] { new Point(1, 0), new Point(-10, 0) };
            Assert.Equal(new[] { 1, 0 }, AssignmentUtils.MatchPoints(a, b));
        }

        [Fact]
        public void SplitByTimeGapsCutsAtGapsLongerThanTheShortestOverTheThreshold()
        {
            var t0 = new DateTime(2020, 1, 1);
            var items = new List<int> { 0, 1, 2, 3, 4, 5 };
            var times = new[] { 0, 40, 80, 300, 340, 380 }.Select(ms => t0.AddMilliseconds(ms)).ToList();

            var groups = AssignmentUtils.SplitByTimeGaps(items, times, 0.5);
            Assert.Equal(new[] { new[] { 0, 1, 2 }, new[] { 3, 4, 5 } }, groups.Select(g => g.ToArray()).ToArray());

            var even = new[] { 0, 40, 80, 120, 160, 200 }.Select(ms => t0.AddMilliseconds(ms)).ToList();
            Assert.Single(AssignmentUtils.SplitByTimeGaps(items, even, 0.5));
            Assert.Throws<ArgumentException>(() => AssignmentUtils.SplitByTimeGaps(items, even.Take(3).ToList(), 0.5));
        }

        [Fact]
        public void ChainTrajectoriesFollowsTargetsAndRefusesASpeedJump()
        {
            var t0 = new DateTime(2020, 1, 1);
            var times = Enumerable.Range(0, 4).Select(i => t0.AddSeconds(i)).ToList();
            // Target a moves 1 a second along y = 0, target b 1 a second along y = 100;
            // in the last frame b's point jumps 50 away.
            var points = new List<List<Point>>
            {
                new List<Point> { new Point(0, 0), new Point(0, 100) },
                new List<Point> { new Point(1, 0), new Point(1, 100) },
                new List<Point> { new Point(2, 0), new Point(2, 100) },
                new List<Point> { new Point(3, 0), new Point(52, 100) },
            };
            var objects = points.Select((g, f) => g.Select((p, i) => (i == 0 ? "a" : "b") + f).ToList()).ToList();

            var tracks = AssignmentUtils.ChainTrajectories(objects, points, times, 5);

            Assert.Equal(new[] { "a0", "a1", "a2", "a3" }, tracks[0]);
            Assert.Equal(new[] { "b0", "b1", "b2" }, tracks[1]);
            Assert.Equal(new[] { "b3" }, tracks[2]);
        }

        [Fact]
        public void ChainTrajectoriesGoesOnAfterAnEmptyFrameAndTimesACarriedPointFromItsFrame()
        {
            var t0 = new DateTime(2020, 1, 1);
            var times = Enumerable.Range(0, 5).Select(i => t0.AddSeconds(i)).ToList();
            var empty = new List<List<Point>> { new List<Point> { new Point(0, 0) }, new List<Point>(), new List<Point> { new Point(5, 5) } };
            var tracks = AssignmentUtils.ChainTrajectories(empty.Select((g, f) => g.Select(p => "e" + f).ToList()).ToList(), empty, times.Take(3).ToList(), 5);
            Assert.Equal(new[] { new[] { "e0" }, new[] { "e2" } }, tracks.Select(t => t.ToArray()).ToArray());

            // b's point of frame 3 jumps away and is refused; its point of frame 2 is carried and
            // reaches frame 4 two seconds later at b's usual speed.
            var points = new List<List<Point>>
            {
                new List<Point> { new Point(0, 100) },
                new List<Point> { new Point(1, 100) },
                new List<Point> { new Point(2, 100) },
                new List<Point> { new Point(52, 100) },
                new List<Point> { new Point(4, 100) },
            };
            var objects = points.Select((g, f) => g.Select(p => "b" + f).ToList()).ToList();

            tracks = AssignmentUtils.ChainTrajectories(objects, points, times, 1.5);

            Assert.Equal(new[] { "b0", "b1", "b2", "b4" }, tracks[0]);
            Assert.Equal(new[] { "b3" }, tracks[1]);
        }
    }
}
