/*
 * Stores ProcessUnitParameters under the Algorithms/ProcessUnit name, together with a nested
 * composite configuration, with both seeded from one video channel mode. Save and Load handle the
 * parameters first and the composite part second.
 */
using Dalledor.AppServices;
using Dalledor.Storage;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>
    /// Конфигурация модуля обработки данных - дополняет архитектуру configuration-settings
    /// </summary>
    internal sealed class ProcessUnitConfiguration : SerializableConfiguration<ProcessUnitParameters>
    {
        public VideoChannelMode DefaultPreset { get; }

        /// <summary>
        /// The mode chooses both the defaults and the serializer's fallbacks: Tablet starts with
        /// external-plugin motion detection, and every other mode starts with video processing.
        /// </summary>
        public ProcessUnitConfiguration(VideoChannelMode defaultPreset)
            : base(new ConfigurationName("Algorithms", "ProcessUnit"),
                  ProcessUnitParameters.GetSerializer(defaultPreset), ProcessUnitParameters.GetDefaults(defaultPreset))
        {
            DefaultPreset = defaultPreset;
            CompositeConfiguration = new CompositeConfiguration(defaultPreset);
        }

        public CompositeConfiguration CompositeConfiguration { get; }

        public void Save(IObjectStorageWriter writer)
        {
            base.Save(writer);
            CompositeConfiguration.Save(writer);
        }

        public void Load(IObjectStorageReader reader)
        {
            base.Load(reader);
            CompositeConfiguration.Load(reader);
        }


        public ProcessUnitSettings CreateSettings()
        {
            // The settings take their defaults from the mode and their current values from
            // Parameters.
            var settings = new ProcessUnitSettings(DefaultPreset);
            settings.Fetch(Parameters);
            return settings;
        }
    }
}
