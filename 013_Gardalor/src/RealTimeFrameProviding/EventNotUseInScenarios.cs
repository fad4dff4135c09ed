using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное событие не может быть
    /// использованно в сценариях.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventNotUseInScenarios : Attribute
    { }
}
