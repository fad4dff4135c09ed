using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Kept only so older stored events can still be read; the Guid and field indices identify the
    /// saved format and must not change.
    /// </summary>
    [Serializable]
    [EventSaveable(EventSaveMode.Special, "PeopleCounting", EventGenerationFrequency.Low)]
    [EventSource("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
    [Obsolete("DON'T USE! PeopleCountingEvent need for backward compatibility!")]
    [Guid("2DCFE220-78A3-474B-8AA5-495533F81412")]
    public class PeopleCountingEvent : RawEvent
    {
        /// <summary>
        /// The numbers give each field's position in the saved event, so they must stay unique and
        /// stable.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(0, true)]
        public Guid AlertID;

        /// <summary>
        /// Количество вошедших за время захвата
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(1, false)]
        public Int64 InCount;

        /// <summary>
        /// Количество вышедших за время захвата
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(2, false)]
        public Int64 OutCount;

        /// <summary>
        ///  Время первого захваченного человека
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(3, false)]
        public DateTime FirstTime;

        /// <summary>
        /// Время последнего захваченного
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(4, false)]
        public DateTime EndTime;

        /// <summary>
        /// Время захвата людей в кадре
        /// </summary>
        public TimeSpan DeltaTime {
            // Negative if EndTime is earlier than FirstTime.
            get { return EndTime - FirstTime; }
        }
		
    }
}
