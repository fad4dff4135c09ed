/*
 * Stores one tracked path as an ordered list of timed nodes, and the path's status is the status
 * of its last node. AddNode appends a node and then, when the options allow it, removes the
 * earlier of any two neighbouring nodes that lie within MergeDistance, so a cluster of points
 * shrinks to its latest one. The other methods measure the path: the last segment vector, the
 * total polyline length and the mean segment length.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Analysis.Bricks.Algorithms.Trajectory
{
    [Serializable]
    public class Trajectory
    {
        private List<TrajectoryNode> _nodes;
        /// <summary>
        /// Excluded from serialization, so a deserialized instance holds null here.
        /// </summary>
        [NonSerialized] 
        protected TrajectoryOptions Options; 
        public Trajectory(TrajectoryOptions opt)
        {
            Options = opt;
        }
        public ReadOnlyCollection<TrajectoryNode> Nodes
        {
            get
            {
                if (_nodes == null)
                    _nodes = new List<TrajectoryNode>();
                return _nodes.AsReadOnly();
            }
        }
        public Status Status
        {
            get { return Nodes.Count != 0 ? Nodes[Nodes.Count - 1].Status : Status.Unknown; }
        }
        public long Number { get; set; }
        public void AddNode(TrajectoryNode node)
        {
            if (_nodes == null) 
                _nodes = new List<TrajectoryNode>();
            _nodes.Add(node);
            if (!Options.EnableMerge) return;
            if (_nodes.Count <= Options.MinNodesToMerge) return;
            // Pairs are walked from the end, and the earlier node of each close pair is dropped.
            // For example, positions 0, 0.5 and 5 on a line with MergeDistance 1 leave 0.5 and 5.
            // Merging starts only once the count exceeds MinNodesToMerge.
            for (int i = _nodes.Count - 1; i > 0; i--)
            {
                TrajectoryNode primary = _nodes[i - 1];
                TrajectoryNode target = _nodes[i];
                if ((primary.Position - target.Position).Length <= Options.MergeDistance)
                {
                    _nodes.RemoveAt(i - 1);
                }
            }
        }

        public void Finish()
        {
            // On an empty trajectory finish is -1, and the indexer throws.
            int finish = Nodes.Count - 1;
            Nodes[finish].Status = Status.Finish;
        }

        /// <summary>
        /// Вернуть напрвление последнего сегмента.
        /// </summary>
        public Vector GetLastDirection()
        {
            if (_nodes == null || _nodes.Count < 2) return new Vector(0, 0);
            int last = _nodes.Count - 1;
            return _nodes[last].Position - _nodes[last - 1].Position;
        }
        public double GetLength()
        {
            if (_nodes == null || _nodes.Count < 2)
                return 0;

            int count = _nodes.Count;
            double sum = 0;
            Point prev = _nodes[0].Position;
            for (int i = 1; i < count; i++)
            {
                Point temp = _nodes[i].Position;
                double t = (temp - prev).Length;
                sum += t;
                prev = temp;
            }
            return sum;
        }
        public double GetAverageStep()
        {
            if (_nodes == null || _nodes.Count < 3)
                return 0;
            // Mean segment length: nodes at (0,0), (3,4) and (3,10) give (5 + 6) / 2 = 5.5. With
            // fewer than three nodes the result is 0.
            return GetLength()/(_nodes.Count - 1);
        }
        public static List<Point> GetPositions(List<Trajectory> nodes)
        {
            List<Point> pts = new List<Point>();
            if (nodes == null)
                return pts;
            for (int i = 0, max = nodes.Count; i < max; i++)
            {
                // Takes the latest position of each trajectory; Last throws for a trajectory that
                // has no nodes.
                pts.Add(nodes[i].Nodes.Last().Position);
            }
            return pts;
        }
    }
}
