using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное событие может генерироваться
    /// объектом, с заданным Guid-ом.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class EventSourceAttribute : Attribute
    {
        /// <summary>
        /// Guid-источника события.
        /// </summary>
        public Guid SourceId { get; set; }

        /// <summary>
        /// The string must be in a format Guid.Parse accepts; any other string throws when the
        /// attribute is read.
        /// </summary>
        public EventSourceAttribute(string sourceId)
        {
            // The attribute may be applied several times, one source per use, and it is not
            // inherited.
            SourceId = Guid.Parse(sourceId);
        }
    }
}
