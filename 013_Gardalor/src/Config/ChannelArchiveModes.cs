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
        BySchedule = Schedule
    }
}
