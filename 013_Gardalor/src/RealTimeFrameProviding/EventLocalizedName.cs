using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, задающий имя поля в локализационном ресурсе.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventLocalizedName : Attribute
    {
        /// <summary>
        ///  Имя поля.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="value">Имя поля.</param>
        public EventLocalizedName(string value)
        {
            // The key is stored as given and is not checked.
            Value = value;
        }
    }
}
