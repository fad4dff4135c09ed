using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event as the server hands it on: the raw event, the channel it comes from (empty for a system event),
    /// its category, who raised a system event, and the state of the channel when it came.
    /// </summary>
    public class CoreEvent
    {
        public CoreEvent(Guid channelId, RawEvent rawEvent, EventCategories eventCategory, RtChannelState channelState)
        {
            if (rawEvent == null)
                throw new ArgumentNullException("rawEvent");
            ChannelId = channelId;
            RawEvent = rawEvent;
            EventCategory = eventCategory;
            ChannelState = channelState;
        }

        public Guid ChannelId { get; private set; }

        public RawEvent RawEvent { get; private set; }

        public EventCategories EventCategory { get; private set; }

        /// <summary>A copy of the channel's state when the event came; null for a system event.</summary>
        public RtChannelState ChannelState { get; private set; }

        /// <summary>Who raised a system event (a program, a user); null for a channel's event.</summary>
        public EventInitiator Initiator { get; private set; }

        public bool IsSystemEvent { get; private set; }

        /// <summary>An event of the server itself (not of a channel).</summary>
        public static CoreEvent CreateSystemEvent(RawEvent rawEvent, EventInitiator initiator, EventCategories category = EventCategories.Info)
        {
            return new CoreEvent(Guid.Empty, rawEvent, category, null) { Initiator = initiator, IsSystemEvent = true };
        }
    }
}
