/*
 * Abstract, serializable description of what started an event, identified by an initiator type
 * plus a Guid; subclasses supply the text through GetDescription. Both fields are readonly and
 * marked OptionalField, so serialized data lacking them loads with default values.
 */
using Gardalor.Events;
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    ///     Event initiator.
    /// </summary>
    [Serializable]
    public abstract class EventInitiator : IDescribable, IEquatable<EventInitiator>
    {
        /// <summary>
        /// Тип инициатора
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public readonly EventInitiatorTypes EventInitiatorType;

        /// <summary>
        /// Id инициатора
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public readonly Guid EventInitiatorId;

        public abstract EventTextDescription GetDescription(IToStringConverter converter);

        protected EventInitiator(EventInitiatorTypes eventInitiatorType, Guid eventInitiatorId)
        {
            EventInitiatorType = eventInitiatorType;
            EventInitiatorId = eventInitiatorId;
        }

        /// <summary>
        /// Two initiators are equal when both their type and their id match, whatever their
        /// concrete subclass. Object.Equals and GetHashCode are not overridden in this class, so
        /// this comparison applies only through this typed overload.
        /// </summary>
        public virtual bool Equals(EventInitiator other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (!EventInitiatorType.Equals(other.EventInitiatorType))
                return false;

            return EventInitiatorId.Equals(other.EventInitiatorId);
        }
    }
}
