using System.Windows;

namespace Gardalor.Analysis
{
    public static class MotionConverter
    {
        /// <summary>
        /// The cells a motion object covers on its map: from (MinX, MinY), ObjectWidth by
        /// ObjectHeight cells.
        /// </summary>
        public static Rect ToRect(MotionObject motionObject)
        {
            return new Rect(motionObject.MinX, motionObject.MinY, motionObject.ObjectWidth, motionObject.ObjectHeight);
        }
    }
}
