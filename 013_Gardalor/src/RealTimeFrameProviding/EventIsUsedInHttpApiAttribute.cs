using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное событие должно быть использованно
    /// в <i>HTTP Api</i> <b>только для чтения</b>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventIsUsedInHttpApiAttribute : Attribute
    { }
}
