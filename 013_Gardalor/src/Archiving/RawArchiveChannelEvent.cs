/*
 * Wraps a raw channel event with its channel Guid and an integer alarm flag so archive entries can
 * be ordered by the wrapped event's EventTime. Compare and CompareTo use the same rule: if either
 * side has a null ExternalEvent the pair counts as equal, and otherwise the earlier time sorts
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    public class RawArchiveChannelEvent : IComparer, IComparable
    {
        public Guid ChannelId;
        public int IsAlarm;
        public RawChannelEvent ExternalEvent;

        public RawArchiveChannelEvent(Guid channelId, int isAlarm, RawChannelEvent externalEvent)
        {
            ChannelId = channelId;
            IsAlarm = isAlarm;
            ExternalEvent = externalEvent;
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            // A null argument gets through the cast and then throws NullReferenceException at the
            // ExternalEvent access; an argument of another type throws InvalidCastException.
            RawArchiveChannelEvent x1 = (RawArchiveChannelEvent)x;
            RawArchiveChannelEvent y1 = (RawArchiveChannelEvent)y;

            // An entry without an event compares equal to every other entry, so a sort leaves it
            // wherever it happens to fall.
            if (x1.ExternalEvent == null || y1.ExternalEvent == null)
                return 0;

            if (x1.ExternalEvent.EventTime > y1.ExternalEvent.EventTime)
                return 1;
            else if (x1.ExternalEvent.EventTime < y1.ExternalEvent.EventTime)
                return -1;
            else
                return 0;
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// Applies the same rule with this instance as the left side, e.g. an event at 10:00
        /// against one at 10:05 returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            RawArchiveChannelEvent x = this;
            RawArchiveChannelEvent y = (RawArchiveChannelEvent)obj;

            if (x.ExternalEvent == null || y.ExternalEvent == null)
                return 0;

            if (x.ExternalEvent.EventTime > y.ExternalEvent.EventTime)
                return 1;
            else if (x.ExternalEvent.EventTime < y.ExternalEvent.EventTime)
                return -1;
            else
                return 0;
        }

        #endregion
    }
}
