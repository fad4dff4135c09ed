using System.Windows;
using Gardalor.Analysis;

namespace CrowdCounter.Common
{
    public static class MotionGeometry
    {
        /// <summary>
        /// The object's box on the motion map, from its smallest to its largest cell (so an object one cell high
        /// has height 0).
        /// </summary>
        public static Rect BoundingBox(MotionObject motionObject)
        {
            return new Rect(motionObject.MinX, motionObject.MinY,
                motionObject.MaxX - motionObject.MinX, motionObject.MaxY - motionObject.MinY);
        }
    }

    public static class RectGeometry
    {
        /// <summary>Area of the box; 0 for an empty one.</summary>
        public static double SquareFromRect(Rect rect)
        {
            return rect.IsEmpty ? 0 : rect.Width * rect.Height;
        }
    }
}
