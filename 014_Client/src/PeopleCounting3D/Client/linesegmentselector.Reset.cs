using System.Windows;

namespace PeopleCounting3D.Client
{
    internal sealed partial class LineSegmentSelector
    {
        /// <summary>Back to the line that a new channel starts with: across the middle of the picture, left to right.</summary>
        public void Reset()
        {
            SetPoints(new Point(0.1, 0.5), new Point(0.9, 0.5));
        }
    }
}
