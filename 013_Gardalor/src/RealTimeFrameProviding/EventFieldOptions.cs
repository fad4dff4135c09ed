using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, задающий значения доп. параметров для поля.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventFieldOptions : Attribute
    {
        /// <summary>
        /// Kept as object, so the type is only known where it is read.
        /// </summary>
        public object DefaultValue;
        /// <summary>
        /// False unless the two-argument constructor sets it.
        /// </summary>
        public bool OnlyExactEqualityComparer;

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="defaultValue">Значение по умолчанию.</param>
        public EventFieldOptions(object defaultValue)
        {
            // OnlyExactEqualityComparer stays false with this constructor.
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="defaultValue">Значение по умолчанию.</param>
        /// <param name="onlyExactEqualityComparer"> Использовать для сравнения сбса</param>
        public EventFieldOptions(object defaultValue, bool onlyExactEqualityComparer)
        {
            DefaultValue = defaultValue;
            OnlyExactEqualityComparer = onlyExactEqualityComparer;
        }
    }
}
