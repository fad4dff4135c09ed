using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное событие должно
    /// быть опубликовано в OnvifEventStreamingService
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class EventIsUsedInOnvifAttribute : Attribute
    {
        /// <summary>
        /// Список топиков (особый формат path-и) onvif-события
        /// </summary>
        public string[] OnvifEventTopics { get; }

        /// <summary>
        /// Конструктор атрибута
        /// </summary>
        /// <param name="onvifEventTopics">Список топиков (особый формат path-и) onvif-события</param>
        public EventIsUsedInOnvifAttribute(params string[] onvifEventTopics)
        {
            // With no arguments the params array is empty, not null.
            OnvifEventTopics = onvifEventTopics;
        }
    }
}
