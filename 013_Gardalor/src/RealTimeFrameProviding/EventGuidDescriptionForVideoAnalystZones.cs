using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, задающий значения доп. параметров для поля.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventGuidDescriptionForVideoAnalystZones : Attribute
    {
        /// <summary>
        /// Attribute arguments cannot be Guid values, so applying the attribute in code uses the
        /// string overload.
        /// </summary>
        public Guid AnalystId { get; set; }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="analystId">Гуид анализатора.</param>
        public EventGuidDescriptionForVideoAnalystZones(Guid analystId)
        {
            AnalystId = analystId;
        }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="analystGuidStr">Гуид анализатора.</param>
        public EventGuidDescriptionForVideoAnalystZones(string analystGuidStr)
        {
            // Throws FormatException when the string is not a valid GUID.
            AnalystId = new Guid(analystGuidStr);
        }
    }
}
