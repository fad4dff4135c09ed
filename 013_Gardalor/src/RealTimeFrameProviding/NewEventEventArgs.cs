/*
 * Event arguments that carry one raw channel event in a public field.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    public class NewEventEventArgs : EventArgs
    {
        public RawChannelEvent channelEvent;

        public NewEventEventArgs(RawChannelEvent channelEvent)
        {
            this.channelEvent = channelEvent;
        }
    }
}
