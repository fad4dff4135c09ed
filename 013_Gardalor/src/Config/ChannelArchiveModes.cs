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
        /// <summary>The archive validator's names: always on, on the motion detector, and manual (the server does not wait for motion).</summary>
        CONTINUOUS = AlwaysOn,
        ON_MOTION = MdOn,
        MOTION_ANALYZE = Manual,
        /// <summary>No common mode (the configurator's edit of several channels with different modes); never stored.</summary>
        Undefined = -1
    }
}
