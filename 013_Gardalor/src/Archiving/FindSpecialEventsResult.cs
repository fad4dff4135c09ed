using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Класс используется для получения спец событий соответствующих канала ивент типу и временному огрничению
    /// <seealso cref="IArchiveEvent" />
    /// </summary>
    [Serializable]
    public class FindSpecialEventsResult
    {
        /// <summary>
        /// Содержит в себе время, меньше которого мы их не нашли (времея начала архива)
        /// </summary>
        public DateTime? MinArchiveTime;
        /// <summary>
        /// Найденные ивенты
        /// </summary>
        public IArchiveEvent[] Events;

        /// <summary>
        /// An empty result has no known archive start and an empty, non-null event array.
        /// </summary>
        public FindSpecialEventsResult()
        {
            MinArchiveTime = null;
            Events = new IArchiveEvent[0];
        }

        /// <summary>
        /// Both values are stored as given, so events may be null here.
        /// </summary>
        public FindSpecialEventsResult(DateTime? minArchiveTime, IArchiveEvent[] events)
        {
            this.MinArchiveTime = minArchiveTime;
            this.Events = events;
        }
    }
}
