using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное <i>свойство</i> события должно
    /// быть использовано в <i>HTTP Api</i> <b>только для чтения</b>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class EventPropertyIsUsedInHttpApiAttribute : Attribute
    { }
}
