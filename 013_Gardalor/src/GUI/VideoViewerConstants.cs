/*
 * Holds the constants 370 for width and 180 for height.
 */
using System;

namespace Gardalor.GUI
{
    public class VideoViewerConstants
    {
        public const Int32 MinimimReasonableWidth = 370;
        public const Int32 MinimumReasonableHeight = 180;
    }
}
