/*
 * Event arguments that pair a raw frame with the stream type it came from. Both values are set in
 * the constructor and remain writable through the properties.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    public class NewRawFrameEventArgs : EventArgs
    {
        private ChannelStreamTypes streamType;
        private RawFrame frame;
        public ChannelStreamTypes StreamType
        {
            get
            {
                return streamType;
            }
            set
            {
                streamType = value;
            }
        }
        public RawFrame Frame
        {
            get
            {
                return frame;
            }
            set
            {
                frame = value;
            }
        }

        /// <summary>
        /// Keeps the frame reference exactly as it is passed in. The frame's data is not copied.
        /// </summary>
        public NewRawFrameEventArgs(ChannelStreamTypes streamType, RawFrame frame)
        {
            this.streamType = streamType;
            this.frame = frame;
        }

    }
}
