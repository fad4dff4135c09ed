using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное поле события должно
    /// быть опубликованно в OnvifEventStreamingService
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class EventFieldIsUsedInOnvifAttribute : Attribute
    { }
}
