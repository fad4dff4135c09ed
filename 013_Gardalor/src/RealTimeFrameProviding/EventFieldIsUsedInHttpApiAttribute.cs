using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное поле события должно
    /// быть использовано в <i>HTTP Api</i>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventFieldIsUsedInHttpApiAttribute : Attribute
    { }
}
