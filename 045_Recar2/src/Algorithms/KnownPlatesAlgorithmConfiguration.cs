using Dalledor.AppServices;

namespace Recar2.Algorithms
{
    /// <summary>
    /// Known plates algorithm configuration.
    /// </summary>
    public class KnownPlatesAlgorithmConfiguration : SerializableConfiguration<KnownPlatesAlgorithmParameters>
    {
        /// <summary>
        /// Constructs a configuration object using the specified parameters serializer
        /// and default algorithm parameters.
        /// </summary>
        public KnownPlatesAlgorithmConfiguration()
            : base(new ConfigurationName(
                       "Algorithms",
                       "KnownPlatesAlgorithm"),
                   KnownPlatesAlgorithmParameters.Serializer,
                   KnownPlatesAlgorithmParameters.Defaults)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="KnownPlatesAlgorithmSettings"/> using parameters from <see cref="AppConfiguration{TParameters}.Parameters"/>.
        /// </summary>
        public KnownPlatesAlgorithmSettings CreateSettings()
        {
            // Each call builds a new settings object, filled from Parameters as they are at the
            // time of the call.
            var settings = new KnownPlatesAlgorithmSettings();
            settings.Fetch(Parameters);
            return settings;
        }
    }
}
