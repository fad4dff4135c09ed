/*
 * An immutable archive time span. Duration is computed once as end minus start: for example, 10:00
 * to 10:15 gives 15 minutes. It is negative if the end comes before the start.
 */
using System;

namespace Gardalor.IpDevices.Storage.Archive
{
    [Serializable]
    public class ArchiveFragment
    {
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public TimeSpan Duration { get; private set; }

        public ArchiveFragment(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;

            Duration = EndTime - StartTime;
        }
    }
}
