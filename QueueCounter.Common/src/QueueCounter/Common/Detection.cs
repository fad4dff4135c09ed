using System;
using System.Linq;
using System.Windows;

namespace QueueCounter.Common
{
    /// <summary>
    /// A person found by the detector: a box (left, top, width, height in fractions of the picture) and the score of
    /// each class.
    /// </summary>
    public class Detection
    {
        public Detection(float x, float y, float width, float height, float[] classProbabilities)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            ClassProbabilities = classProbabilities;
        }

        /// <summary>A copy with its own scores.</summary>
        public Detection(Detection other)
            : this(other.X, other.Y, other.Width, other.Height, (float[])other.ClassProbabilities.Clone())
        {
        }

        public float X { get; }

        public float Y { get; }

        public float Width { get; }

        public float Height { get; }

        public float[] ClassProbabilities { get; }

        public float GetMaxScore()
        {
            return ClassProbabilities.Length == 0 ? 0 : ClassProbabilities.Max();
        }

        public static Rect ToRect(Detection detection)
        {
            return new Rect(detection.X, detection.Y, Math.Max(0, detection.Width), Math.Max(0, detection.Height));
        }
    }
}
