using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, задающий имя поля в локализационном ресурсе.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventFieldLocalizedName : Attribute
    {
        /// <summary>
        ///  Имя поля.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="value">Имя поля.</param>
        public EventFieldLocalizedName(string value)
        {
            // The key is stored as given and is not checked.
            Value = value;
        }
    }
}
