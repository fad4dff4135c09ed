using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Analysis.Bricks.Algorithms.Trajectory;
using Xunit;

namespace Backend.Tests.Analysis
{
    public class TrajectoryTests
    {
        private static readonly DateTime T0 = new DateTime(2020, 1, 1);

        private static List<TrajectoryNode> Frame(int second, params Point[] points)
        {
            return points.Select(p => new TrajectoryNode(T0.AddSeconds(second), p)).ToList();
        }

        private static TrajectoryTracker Tracker(float nearPoint = 20, float maxStep = 5)
        {
            return new TrajectoryTracker(new TrackerSettings(new TrajectoryOptions(false, 0, 0), maxStep, nearPoint));
        }

        [Fact]
        public void TrackerKeepsEachTargetOnItsTrajectory()
        {
            var tracker = Tracker();
            tracker.Update(Frame(0, new Point(0, 0), new Point(100, 0)));
            tracker.Update(Frame(1, new Point(102, 1), new Point(2, 1)));
            tracker.Update(Frame(2, new Point(4, 2), new Point(104, 2)));

            Assert.Equal(2, tracker.Trajectories.Count);
            var first = tracker.Trajectories.Single(t => t.Number == 0);
            Assert.Equal(new[] { 0.0, 2.0, 4.0 }, first.Nodes.Select(n => n.Position.X));
            Assert.Equal(Status.Middle, first.Status);
        }

        [Fact]
        public void AFarMatchStartsANewTrajectoryAndFinishesTheOld()
        {
            var tracker = Tracker(nearPoint: 20);
            tracker.Update(Frame(0, new Point(0, 0)));
            tracker.Update(Frame(1, new Point(50, 0)));

            Assert.Equal(new[] { Status.Finish, Status.Begin }, tracker.Trajectories.Select(t => t.Status).ToArray());
            var finished = tracker.RemoveFinished();
            Assert.Single(finished);
            Assert.Equal(0, finished[0].Number);
            Assert.Single(tracker.Trajectories);
        }

        [Fact]
        public void AMatchThatTurnsBackWithALongStepIsRefused()
        {
            var tracker = Tracker(nearPoint: 100, maxStep: 5);
            tracker.Update(Frame(0, new Point(0, 0)));
            tracker.Update(Frame(1, new Point(10, 0)));
            tracker.Update(Frame(2, new Point(2, 0)));

            Assert.Equal(new[] { Status.Finish, Status.Begin }, tracker.Trajectories.Select(t => t.Status).ToArray());
        }

        [Fact]
        public void AnEmptyFrameFinishesEveryTrajectory()
        {
            var tracker = Tracker();
            tracker.Update(Frame(0, new Point(0, 0), new Point(100, 0)));
            tracker.Update(new List<TrajectoryNode>());

            Assert.All(tracker.Trajectories, t => Assert.Equal(Status.Finish, t.Status));
            Assert.Equal(2, tracker.RemoveFinished().Count);
        }

        [Fact]
        public void TrajectoryMergesNeighbourNodesOnceItHasEnoughNodes()
        {
            var trajectory = new Trajectory(new TrajectoryOptions(true, 2, 1.5f));
            trajectory.AddNode(new TrajectoryNode(T0, new Point(0, 0)));
            trajectory.AddNode(new TrajectoryNode(T0, new Point(1, 0)));
            Assert.Equal(2, trajectory.Nodes.Count);

            trajectory.AddNode(new TrajectoryNode(T0, new Point(10, 0)));
            Assert.Equal(new[] { 1.0, 10.0 }, trajectory.Nodes.Select(n => n.Position.X));
            Assert.Equal(new Vector(9, 0), trajectory.GetLastDirection());
        }
    }
}
