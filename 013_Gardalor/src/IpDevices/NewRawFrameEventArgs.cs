/*
 * Event arguments that pair a raw frame with its stream type. Both properties stay settable after
 * construction.
 */
using System;
using Gardalor.Frames;

namespace Gardalor.IpDevices
{
    public class NewRawFrameEventArgs : EventArgs
    {
        public ChannelStreamTypes StreamType { get; set; }

        public RawFrame Frame { get; set; }

        public NewRawFrameEventArgs(ChannelStreamTypes streamType, RawFrame frame)
        {
            StreamType = streamType;
            Frame = frame;
        }
    }
}
