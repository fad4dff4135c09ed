namespace Gardalor.Config
{
    /// <summary>When a channel is written to the archive.</summary>
    public enum ChannelArchiveModes
    {
        AlwaysOn,
        MdOn,
        Manual,
        Schedule
    }
}
