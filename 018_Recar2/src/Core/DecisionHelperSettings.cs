/*
 * Exposes the decision-helper parameters as editable settings. The constructor uses Metadata to
 * build setting objects with captions, ranges and defaults. Fetch copies a parameters object into
 * their values, and GetSnapshot reads the values back into a new immutable parameters object, so
 * Fetch followed by GetSnapshot reproduces its input.
 */
using Recar2.Algorithms;
using Dalledor.Setup.Settings;
using Dalledor.Verify;

namespace Recar2.Core
{
    internal sealed class DecisionHelperSettings : AlgorithmSettingsBase<DecisionHelperParameters>
    {
        /// <summary>
        /// ctor
        /// </summary>
        public DecisionHelperSettings(DecisionHelperParameters defaults)
        {
            Argument.IsNotNull(defaults, nameof(defaults));

            var metadata = new Metadata(defaults);

            // Each assignment stores the setting in its property and also yields it as an array
            // element, so Settings holds the same three objects in this order.
            Settings = new IGeneralSetting[]
            {
                IgnoreMovementDirection = metadata.IgnoreMovementDirection,
                DecisionHistoryLength = metadata.DecisionHistoryLength,
                KnownPlateListEnabled = metadata.KnownPlateListEnabled
            };
        }

        public BooleanSetting IgnoreMovementDirection { get; }

        public IntegerSetting DecisionHistoryLength { get; }

        public BooleanSetting KnownPlateListEnabled { get; }

        public override void Fetch(DecisionHelperParameters parameters)
        {
            Argument.IsNotNull(parameters, nameof(parameters));

            // Only the values change here; the setting objects listed in Settings stay the same.
            IgnoreMovementDirection.Value = parameters.IgnoreMovementDirection;
            DecisionHistoryLength.Value = parameters.DecisionHistoryLength;
            KnownPlateListEnabled.Value = parameters.KnownPlateListEnabled;
        }

        public override DecisionHelperParameters GetSnapshot()
        {
            return new DecisionHelperParameters(IgnoreMovementDirection.Value, DecisionHistoryLength.Value, 
                KnownPlateListEnabled.Value);
        }

        /// <summary>
        /// Метаданные
        /// </summary>
        private class Metadata
        {
            /// <summary>
            /// Builds each setting once from the given defaults; the outer constructor then copies
            /// the references out.
            /// </summary>
            public Metadata(DecisionHelperParameters defaults)
            {
                Argument.IsNotNull(defaults, nameof(defaults));


                IgnoreMovementDirection = new BooleanSetting("IgnoreMovementDirection",
                    "Не учитывать информацию о направлении движения при сверке решений", defaults.IgnoreMovementDirection)
                    { Description = "Не учитывать информацию о направлении движения при сверке решений." };

                // The history length is limited to 0 through 2000, and the standard default of
                // 1000 lies inside that range. A change to it is marked as requiring a restart.
                DecisionHistoryLength = new IntegerSetting("DecisionHistoryLength", 
                    "Максимальный размер списка принятых решений.", "{0}", 0, 2000, 
                    defaults.DecisionHistoryLength, requireRestart: true) 
                    { Description = "Максимальный размер списка принятых решений." };

                KnownPlateListEnabled = new BooleanSetting("KnownPlateListEnabled", "Использовать натурлист",
                    defaults.KnownPlateListEnabled) { Description = "Использовать натурлист."};
            }

            public BooleanSetting IgnoreMovementDirection { get; }

            public IntegerSetting DecisionHistoryLength { get; }

            public BooleanSetting KnownPlateListEnabled { get; }
        }
    }
}
