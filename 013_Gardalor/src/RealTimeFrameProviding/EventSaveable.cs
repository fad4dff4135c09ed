using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что данное событие может быть сохраняемо.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventSaveable : Attribute
    {
        /// <summary>
        /// Режим сохранения события.
        /// </summary>
        public EventSaveMode SaveMode { get; private set; }

        /// <summary>
        /// Название таблицы в БД для событий данного типа.
        /// </summary>
        public string DatabaseUniqueName { get; private set; }

        /// <summary>
        /// Частота генерации событий
        /// </summary>
        public EventGenerationFrequency GenerationFrequency { get; private set; }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="saveMode">Режим сохранения события.</param>
        /// <param name="databaseUniqueName">Название таблицы в БД для событий данного типа.</param>
        /// <param name="generationFrequency">Частота генерации событий (по умолчанию Middle)</param>
        public EventSaveable(EventSaveMode saveMode, string databaseUniqueName, EventGenerationFrequency generationFrequency = EventGenerationFrequency.Middle)
        {
            // The values are read-only from outside the class once the attribute is built.
            SaveMode = saveMode;
            // The name is not checked for null or uniqueness.
            DatabaseUniqueName = databaseUniqueName;
            // Middle unless given otherwise.
            GenerationFrequency = generationFrequency;
        }
    }
}
