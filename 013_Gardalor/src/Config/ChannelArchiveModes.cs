namespace Gardalor.Config
{
    /// <summary>When a channel is written to the archive.</summary>
    public enum ChannelArchiveModes
    {
        AlwaysOn,
        MdOn,
        Manual,
        Schedule,
        /// <summary>No common mode (the configurator's edit of several channels with different modes); never stored.</summary>
        Undefined = -1
    }
}
