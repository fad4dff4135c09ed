namespace Gardalor.Config
{
    /// <summary>When a channel is written to the archive.</summary>
    public enum ChannelArchiveModes
    {
        AlwaysOn,
        MdOn,
        Manual,
        Schedule,
        /// <summary>The configurator's name of Schedule.</summary>
        BySchedule = Schedule,
        /// <summary>No common mode (the configurator's edit of several channels with different modes); never stored.</summary>
        Undefined = -1
    }
}
