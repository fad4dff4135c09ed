/*
 * Bundles the result of an archive event query: a nullable minimum archive time and the array of
 * channel events that was found.
 */
using System;

namespace Gardalor.Archiving
{
    [Serializable]
    public class RawArchiveEventsResult
    {
        public DateTime? minArchiveTime;
        public RawArchiveChannelEvent[] RawArchiveChEv_ExternalArray;

        public RawArchiveEventsResult(DateTime? minArchiveTime, RawArchiveChannelEvent[] RawArchiveChEv_ExternalArray)
        {
            this.minArchiveTime = minArchiveTime;
            this.RawArchiveChEv_ExternalArray = RawArchiveChEv_ExternalArray;
        }
    }
}
