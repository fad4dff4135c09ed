using System;

namespace Gardalor.Archiving.ExternalSync
{
    /// <summary>
    /// One interval of the external archive sync (SyncIntervalList keeps them and stores them as XML,
    /// so the type is public with a parameterless constructor and settable bounds).
    /// </summary>
    public class SyncInterval : ITimeRange
    {
        public SyncInterval()
        {
        }

        public SyncInterval(DateTime start, DateTime end)
        {
            Set(start, end);
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public DateTime StartTime => Start;

        public DateTime EndTime => End;

        public void Set(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }
    }
}
