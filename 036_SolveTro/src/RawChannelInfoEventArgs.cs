using System;

namespace SolveTro
{
    /// <summary>
    /// Passes an info message as XmlInfo with its QueryId; those members stand in FrameReceiver.cs.
    /// </summary>
    public delegate void GetInfoEventHandler(object source, RawChannelInfoEventArgs args);

    public partial class RawChannelInfoEventArgs : EventArgs
    {
        public QueryIdChannelConnector ConnectorInfo;
    }
}
