using System;

namespace Gardalor.GUI
{
    /// <summary>A channel of a ChannelCheckTree that the user ticked or unticked.</summary>
    public class ChannelStateChangedEventArgs : EventArgs
    {
        public ChannelStateChangedEventArgs(Guid channelId, bool isChecked)
        {
            ChannelId = channelId;
            IsChecked = isChecked;
        }

        public Guid ChannelId { get; }

        public bool IsChecked { get; }
    }
}
