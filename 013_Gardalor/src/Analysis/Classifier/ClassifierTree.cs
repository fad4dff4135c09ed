using System.Collections.Generic;
using System.Drawing;

namespace Gardalor.Analysis.Classifier
{
    /// <summary>
    /// A decision-tree classifier of a search window: its window size, the classes it tells apart and one tree
    /// (a stage) for each range of object sizes.
    /// </summary>
    public class ClassifierTree
    {
        private readonly List<int> _classes = new List<int>();
        private readonly HashSet<int> _notPresent = new HashSet<int>();

        public int WindowWidth { get; set; }

        public int WindowHeight { get; set; }

        /// <summary>
        /// Stages by ascending MinSize.
        /// </summary>
        public List<ScaleStage> Stages { get; } = new List<ScaleStage>();

        public void AddClass(int classId)
        {
            if (!_classes.Contains(classId))
                _classes.Add(classId);
        }

        public void AddStage(ScaleStage stage)
        {
            stage.Tree = this;
            var i = Stages.Count;
            while (i > 0 && Stages[i - 1].MinSize > stage.MinSize)
                i--;
            Stages.Insert(i, stage);
        }

        /// <summary>
        /// A class the tree knows and that is not switched off.
        /// </summary>
        public bool IsPresent(int classId)
        {
            return _classes.Contains(classId) && !_notPresent.Contains(classId);
        }

        /// <summary>
        /// The classes that the tree still reports, in the order they were read.
        /// </summary>
        public List<int> GetSupportedClassesIds()
        {
            return _classes.FindAll(IsPresent);
        }

        /// <summary>
        /// Switches the classes off (their leaves then report nothing); true when no class is left.
        /// </summary>
        public bool SetUnsupportedAsNotPresent(List<int> classIds)
        {
            _notPresent.UnionWith(classIds);
            return GetSupportedClassesIds().Count == 0;
        }
    }

    /// <summary>
    /// The tree used for objects from MinSize pixels high up to the next stage's MinSize.
    /// </summary>
    public class ScaleStage
    {
        public int MinSize { get; set; }

        public ClassifierNode Root { get; set; }

        internal ClassifierTree Tree { get; set; }

        /// <summary>
        /// Classifies the window whose top left corner is (x, y), its features scaled by scale: the class of the
        /// leaf reached, or -1 (nothing, or a class switched off). Each tested feature adds its point to points.
        /// </summary>
        public int Classify(FeatureModel model, int x, int y, double scale, out double score, List<FeaturePoint> points)
        {
            var node = Root;
            while (node != null && !node.IsLeaf)
            {
                var value = node.Evaluate(model, x, y, scale);
                points?.Add(new FeaturePoint((int)(x + (node.Feature.X + node.Feature.Width / 2d) * scale),
                    (int)(y + (node.Feature.Y + node.Feature.Height / 2d) * scale), value));
                node = value <= node.Threshold ? node.Below : node.Above;
            }
            if (node == null || node.ClassId == -1 || (Tree != null && !Tree.IsPresent(node.ClassId)))
            {
                score = 0;
                return -1;
            }
            score = node.Score;
            return node.ClassId;
        }
    }

    /// <summary>
    /// A test of the tree (Below when the feature is at most Threshold, else Above) or a leaf (ClassId, Score).
    /// The feature is the mean brightness of Feature, less that of Reference when it is set (rectangles in pixels
    /// of the window).
    /// </summary>
    public class ClassifierNode
    {
        public Rectangle Feature;
        public Rectangle Reference;
        public double Threshold;
        public ClassifierNode Below;
        public ClassifierNode Above;
        public int ClassId = -1;
        public double Score;

        public bool IsLeaf
        {
            get { return Below == null && Above == null; }
        }

        public double Evaluate(FeatureModel model, int x, int y, double scale)
        {
            var value = Mean(model, Feature, x, y, scale);
            if (!Reference.IsEmpty)
                value -= Mean(model, Reference, x, y, scale);
            return value;
        }

        private static double Mean(FeatureModel model, Rectangle r, int x, int y, double scale)
        {
            return model.Mean(x + (int)(r.X * scale), y + (int)(r.Y * scale),
                (int)System.Math.Max(r.Width * scale, 1), (int)System.Math.Max(r.Height * scale, 1));
        }
    }

    /// <summary>
    /// Where a feature was tested, in pixels of the searched frame, and its value.
    /// </summary>
    public struct FeaturePoint
    {
        public FeaturePoint(int x, int y, double value)
        {
            X = x;
            Y = y;
            Value = value;
        }

        public int X;
        public int Y;
        public double Value;
    }
}
