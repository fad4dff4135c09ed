namespace TalroRel.RequestProcessors
{
    /// <summary>Whether a channel's archive is recording, as the events route reports it.</summary>
    public enum ArchiveRecState
    {
        Off,
        On,
    }
}
