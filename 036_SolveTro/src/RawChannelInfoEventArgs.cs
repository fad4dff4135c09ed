using System;

namespace SolveTro
{
    /// <summary>
    /// Passes channel quality settings as a QueryIdChannelConnector.
    /// </summary>
    public delegate void GetInfoEventHandler(object source, RawChannelInfoEventArgs args);

    public class RawChannelInfoEventArgs : EventArgs
    {
        public QueryIdChannelConnector ConnectorInfo;
    }
}
