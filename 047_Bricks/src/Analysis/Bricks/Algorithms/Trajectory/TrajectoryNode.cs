/*
 * Pairs a capture time and a position, both fixed at construction, with a status that the tracker
 * rewrites when the node joins a trajectory. GetPositions projects a node list to its points and
 * returns an empty list for null.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Analysis.Bricks.Algorithms.Trajectory
{
    [Serializable]
    public class TrajectoryNode
    {
        private Status status;
        public TrajectoryNode(DateTime time, Point position)
        {
            Time = time;
            Position = position;
        }
        public DateTime Time
        {
            get;
            private set;
        }
        public Point Position
        {
            get;
            private set;
        }
        /// <summary>
        /// Settable from outside so that the tracker can mark a node as Begin, Middle or Finish.
        /// </summary>
        public Status Status
        {
            get { return status; }
            set { status = value; }
        }
        public static List<Point> GetPositions(List<TrajectoryNode> nodes)
        {
            List<Point> pts = new List<Point>();
            if (nodes == null)
                return pts;
            for (int i = 0, max = nodes.Count; i < max; i++)
            {
                pts.Add(nodes[i].Position);
            }
            return pts;
        }
    }
}
