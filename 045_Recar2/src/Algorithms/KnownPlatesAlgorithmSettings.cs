/*
 * Exposes the two KnownPlatesAlgorithm parameters as editable interval settings with localized
 * names, ranges and defaults. GetSnapshot turns the current values into an immutable
 * KnownPlatesAlgorithmParameters, and Fetch copies one back. The same two setting objects are also
 * listed in Settings for generic access.
 */
using Dalledor;
using Dalledor.Localization;
using Dalledor.Setup.Settings;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет настройки для <see cref="KnownPlatesAlgorithm" />.
    /// </summary>
    public sealed class KnownPlatesAlgorithmSettings : AlgorithmSettingsBase<KnownPlatesAlgorithmParameters>
    {
        private static readonly LocalizationScope LocalizationScope =
            new LocalizationScope($"Recar2.{nameof(KnownPlatesAlgorithm)}");

        /// <summary>
        /// Runs once before the type is first used and loads this assembly's locale data so display
        /// names can resolve; the LocalizationScope field is initialized before this body runs.
        /// </summary>
        static KnownPlatesAlgorithmSettings()
        {
            Locales.LoadFromAssembly(typeof(KnownPlatesAlgorithmSettings).Assembly);
        }

        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="KnownPlatesAlgorithmSettings" />.
        /// </summary>
        public KnownPlatesAlgorithmSettings()
        {
            // Each assignment both sets a get-only property and yields the value placed in the
            // array, so Settings and the typed properties refer to the same objects.
            Settings = new IGeneralSetting[]
            {
                MinSimilarity = new DoubleSetting(Metadata.MinSimilarity),
                MaxShift = new IntegerSetting(Metadata.MaxShift),
            };
        }

        /// <summary>
        ///   Возвращает настройку, отвечающую за возможное количество замещенных символов из номера ТС.
        /// </summary>
        public IIntervalSetting<int> MaxShift { get; }

        /// <summary>
        ///   Возвращает минимальную степень схожести номеров до операции разрушения.
        /// </summary>
        public IIntervalSetting<double> MinSimilarity { get; }

        /// <summary>
        ///   Возвращает снимок настроек.
        /// </summary>
        /// <returns>Параметры, обрабатываемые алгоритмом.</returns>
        public override KnownPlatesAlgorithmParameters GetSnapshot()
        {
            // Argument order matters here, because the parameters constructor takes the similarity
            // first and the shift second.
            return new KnownPlatesAlgorithmParameters(MinSimilarity.Value, MaxShift.Value);
        }
            
        /// <inheritdoc />
        public override void Fetch(KnownPlatesAlgorithmParameters parameters)
        {
            Argument.IsNotNull(parameters, nameof(parameters));
            MinSimilarity.Value = parameters.MinSimilarity;
            MaxShift.Value = parameters.MaxShift;
        }
        
        /// <summary>
        /// Upper bounds used by Metadata: MinSimilarity is a fraction up to 1, and MaxShift allows
        /// at most 3 positions.
        /// </summary>
        private static class Maximum
        {
            public const double MinSimilarity = 1;
            public const int MaxShift = 3;
        }

        private static class Minimum
        {
            public const double MinSimilarity = 0;
            public const int MaxShift = 0;
        }

        private static class Metadata
        {
            /// <summary>
            /// Runs on first access, which comes from the instance constructor. Defaults are taken
            /// from KnownPlatesAlgorithmParameters.Defaults, 0.7 and 0, and each Name uses nameof,
            /// which gives the same strings the parameters serializer uses.
            /// </summary>
            static Metadata()
            {
                // With a step of 0.01, the range from 0 to 1 gives 101 selectable similarity
                // values.
                MinSimilarity = new IntervalSettingMetadata<double>
                {
                    Name = nameof(MinSimilarity),
                    DisplayNameSource = new LocalizedString(LocalizationScope + nameof(MinSimilarity)),
                    FormatString = "{0}",
                    MinimumValue = Minimum.MinSimilarity,
                    MaximumValue = Maximum.MinSimilarity,
                    DefaultValue = KnownPlatesAlgorithmParameters.Defaults.MinSimilarity,
                    Step = 0.01
                };

                MaxShift = new IntervalSettingMetadata<int>
                {
                    Name = nameof(MaxShift),
                    DisplayNameSource = new LocalizedString(LocalizationScope + nameof(MaxShift)),
                    FormatString = "{0}",
                    MinimumValue = Minimum.MaxShift,
                    MaximumValue = Maximum.MaxShift,
                    DefaultValue = KnownPlatesAlgorithmParameters.Defaults.MaxShift,
                    Step = 1
                };
            }

            public static IntervalSettingMetadata<double> MinSimilarity { get; }

            public static IntervalSettingMetadata<int> MaxShift { get; }
        }
    }
}
