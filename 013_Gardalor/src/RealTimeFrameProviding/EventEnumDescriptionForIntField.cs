using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, позволяющий получить описание значения в виде строки, соответствующей 
    /// значению в Int-поле.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventEnumDescriptionForIntField : Attribute
    {
        /// <summary>
        /// Интерфейс перечисления
        /// </summary>
        public Type EnumType { get; set; }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="enumType">Класс перечисления.</param>
        public EventEnumDescriptionForIntField(Type enumType)
        {
            // Nothing checks that the type is an enum; EnumDescriptionUtils expects one.
            EnumType = enumType;
        }
    }
}
