/*
 * Holds the stored DecisionHelperParameters under the Algorithms/DecisionHelper name, together
 * with a nested known-plates configuration. It also turns the parameters into editable settings.
 */
using Dalledor.AppServices;
using Recar2.Algorithms;

namespace Recar2.Core
{
    internal sealed class DecisionHelperConfiguration : SerializableConfiguration<DecisionHelperParameters>
    {
        /// <summary>
        /// ctor
        /// </summary>
        public DecisionHelperConfiguration()
            : base(new ConfigurationName("Algorithms", "DecisionHelper"), 
                    DecisionHelperParameters.Serializer,
                    DecisionHelperParameters.Defaults)
        {
            KnownPlatesAlgorithmConfiguration = new KnownPlatesAlgorithmConfiguration();
        }

        public DecisionHelperSettings CreateSettings()
        {
            // The current parameters serve both as the settings' defaults and, through Fetch, as
            // their starting values.
            var settings = new DecisionHelperSettings(Parameters);
            settings.Fetch(Parameters);
            return settings;
        }

        public KnownPlatesAlgorithmConfiguration KnownPlatesAlgorithmConfiguration { get; }

        public void Load(Dalledor.Storage.IObjectStorageReader reader)
        {
            // Load and Save handle this configuration's own parameters first and the nested
            // configuration second, on the same reader or writer.
            base.Load(reader);
            KnownPlatesAlgorithmConfiguration.Load(reader);
        }

        public void Save(Dalledor.Storage.IObjectStorageWriter writer)
        {
            base.Save(writer);
            KnownPlatesAlgorithmConfiguration.Save(writer);
        }
    }
}
