/*
 * Event payloads for the events stream; each event records its creation time in UTC.
 */
namespace TalroRel.RequestProcessors
{
    using System;

    [Serializable]
    public class Event
    {
        public DateTime EventTime = DateTime.UtcNow;
    }

    [Serializable]
    public class ArchiveRecChangedEvent : Event
    {
        public ArchiveRecState ArchiveRecState;
    }
}
