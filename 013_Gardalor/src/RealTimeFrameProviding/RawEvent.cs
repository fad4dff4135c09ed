using Gardalor.Events;
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Базовый акласс для всех событий.
    /// </summary>
    [Serializable]
    public abstract class RawEvent : IDescribable
    {
        /// <summary>
        /// Время происшествия.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public DateTime EventTime;

        /// <summary>
        /// Comment
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public string Comment;

        /// <summary>
        /// Базовый конструктор.
        /// </summary>
        protected RawEvent()
        {
            // Set to UTC at creation; callers may overwrite it with a device time.
            EventTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Метод возвращающий описание события.
        /// </summary>
        public virtual EventTextDescription GetDescription(IToStringConverter converter)
        {
            // By default returns one empty Common part.
            return new EventTextDescription("");
        }
    }
}
