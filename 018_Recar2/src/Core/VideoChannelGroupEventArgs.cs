/*
 * Carries the affected VideoChannelGroup to group-created and group-removed event handlers.
 */
using System;

namespace Recar2.Core
{
    public class VideoChannelGroupEventArgs : EventArgs
    {
        public VideoChannelGroupEventArgs(VideoChannelGroup videoChannelGroup)
        {
            VideoChannelGroup = videoChannelGroup;
        }

        public VideoChannelGroup VideoChannelGroup { get; }
    }
}
