/*
 * Exposes the eleven processing-unit parameters as editable settings. The constructor picks the
 * defaults for the given video channel mode, builds one setting per parameter through Metadata and
 * lists them in Settings. Fetch copies a parameters object into the setting values, and
 * GetSnapshot builds a new parameters object from those values. A new parameter must be added in
 * each of these places and in ProcessUnitParameters with its serializer, or it will not
 * round-trip.
 */
using System;
using Dalledor.Setup.Settings;
using Dalledor.Verify;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>
    /// Настройки модуля обработки данных - часть кофигурации, упрощает механизм создания кофигурации
    /// </summary>
    internal sealed class ProcessUnitSettings : AlgorithmSettingsBase<ProcessUnitParameters>
    {
        /// <summary>
        /// Selects how motion is detected: video processing by default, or the external plugin in
        /// Tablet mode.
        /// </summary>
        public EnumSetting<MotionDetectMethod> MotionDetectMethod { get; }

        /// <summary>
        /// Bounded by Minimum.DecisionKeepTimeout and Maximum.DecisionKeepTimeout, zero and one
        /// hour, with a default of five seconds in both modes.
        /// </summary>
        public TimeSpanSetting DecisionKeepTimeout { get; }

        public IntegerSetting FrameQueueSize { get; }

        public BooleanSetting IsCopyImagesInMotionsFrames { get; }

        public EnumSetting<BlockByPrevDecisionMode> BlockByPrevDecisionMode { get; }

        public BooleanSetting BlockUp { get; }

        public BooleanSetting BlockDown { get; }

        public BooleanSetting BlockUndefined { get; }

        /// <summary>
        /// FrozenBlockEnabled, FrozenCounter and FrozenPlateZoneIntersection default to off, 20 and
        /// 0.5.
        /// </summary>
        public BooleanSetting FrozenBlockEnabled { get; }

        public IntegerSetting FrozenCounter { get; }

        public DoubleSetting FrozenPlateZoneIntersection { get; }

        public ProcessUnitSettings(VideoChannelMode defaultPreset)
        {
            // For Tablet only the motion detection default differs; every other default matches
            // the standard set.
            var metadata = new Metadata(ProcessUnitParameters.GetDefaults(defaultPreset));

            // Each assignment sets its property and also supplies the same object as an array
            // element, so Settings follows the order of this list.
            Settings = new IGeneralSetting[]
            {
                MotionDetectMethod           = metadata.MotionDetectMethod,
                DecisionKeepTimeout          = metadata.DecisionKeepTimeout,
                FrameQueueSize               = metadata.FrameQueueSize,
                IsCopyImagesInMotionsFrames  = metadata.IsCopyImagesInMotionsFrames,
                BlockByPrevDecisionMode      = metadata.BlockByPrevDecisionMode,
                BlockUp                      = metadata.BlockUp,
                BlockDown                    = metadata.BlockDown,
                BlockUndefined               = metadata.BlockUndefined,
                FrozenBlockEnabled           = metadata.FrozenBlockEnabled,
                FrozenCounter                = metadata.FrozenCounter,
                FrozenPlateZoneIntersection  = metadata.FrozenPlateZoneIntersection
            };
        }

        /// <summary>
        /// Each setting gets its value from the matching parameter; the setting objects themselves
        /// are not replaced.
        /// </summary>
        public override void Fetch(ProcessUnitParameters parameters)
        {
            MotionDetectMethod.Value          = parameters.MotionDetectMethod;
            DecisionKeepTimeout.Value         = parameters.DecisionKeepTimeout;
            FrameQueueSize.Value              = parameters.FrameQueueSize;
            IsCopyImagesInMotionsFrames.Value = parameters.IsCopyImagesInMotionsFrames;
            BlockByPrevDecisionMode.Value     = parameters.BlockByPrevDecisionMode;
            BlockUp.Value                     = parameters.BlockUp;
            BlockDown.Value                   = parameters.BlockDown;
            BlockUndefined.Value              = parameters.BlockUndefined;
            FrozenBlockEnabled.Value          = parameters.FrozenBlockEnabled;
            FrozenCounter.Value               = parameters.FrozenCounter;
            FrozenPlateZoneIntersection.Value = parameters.FrozenPlateZoneIntersection;
        }

        public override ProcessUnitParameters GetSnapshot()
        {
            // Named arguments bind each setting value to its constructor parameter, so changing
            // the order of either list cannot mix values up.
            return new ProcessUnitParameters(
                motionDetectMethod: MotionDetectMethod.Value,
                decisionKeepTimeout: DecisionKeepTimeout.Value,
                frameQueueSize: FrameQueueSize.Value,
                isCopyImagesInMotionsFrames: IsCopyImagesInMotionsFrames.Value,
                blockByPrevDecisionMode: BlockByPrevDecisionMode.Value,
                blockUp: BlockUp.Value,
                blockDown: BlockDown.Value,
                blockUndefined: BlockUndefined.Value,
                frozenBlockEnabled: FrozenBlockEnabled.Value,
                frozenCounter: FrozenCounter.Value,
                frozenPlateZoneIntersection: FrozenPlateZoneIntersection.Value);
        }


        /// <summary>
        /// Метаданные
        /// </summary>
        private sealed class Metadata
        {
            /// <summary>
            /// Creates every setting with its name, its caption and the matching default from the
            /// chosen set.
            /// </summary>
            public Metadata(ProcessUnitParameters defaults)
            {
                Argument.IsNotNull(defaults, nameof(defaults));

                MotionDetectMethod = new EnumSetting<MotionDetectMethod>("MotionDetectMethod",
                    "MotionDetectMethod", defaults.MotionDetectMethod);

                // The bounds come from the Minimum and Maximum classes below, and the five-second
                // default falls inside them.
                DecisionKeepTimeout = new TimeSpanSetting("DecisionKeepTimeout", "DecisionKeepTimeout",
                    null, false, "{0}", Minimum.DecisionKeepTimeout, Maximum.DecisionKeepTimeout, defaults.DecisionKeepTimeout);

                // The queue size may be 0 through 99, and the default of 10 lies within that
                // range.
                FrameQueueSize = new IntegerSetting("FrameQueueSize", "FrameQueueSize",
                    null, false, "{0}", 0, 99, defaults.FrameQueueSize);

                IsCopyImagesInMotionsFrames = new BooleanSetting("IsCopyImagesInMotionsFrames", 
                    "IsCopyImagesInMotionsFrames", defaults.IsCopyImagesInMotionsFrames);

                BlockByPrevDecisionMode = new EnumSetting<BlockByPrevDecisionMode>("BlockByPrevDecisionMode",
                    "BlockByPrevDecisionMode", defaults.BlockByPrevDecisionMode);

                BlockUp = new BooleanSetting("BlockUp", "BlockUp", defaults.BlockUp);

                BlockDown = new BooleanSetting("BlockDown", "BlockDown", defaults.BlockDown);

                BlockUndefined = new BooleanSetting("BlockUndefined", "BlockUndefined", defaults.BlockUndefined);

                FrozenBlockEnabled = new BooleanSetting("FrozenBlockEnabled", "FrozenBlockEnabled", defaults.FrozenBlockEnabled);

                // The counter may be 0 through 999, and the default is 20.
                FrozenCounter = new IntegerSetting("FrozenCounter", "FrozenCounter",
                    null, "{0}", 0, 999, defaults.FrozenCounter);

                // The default of 0.5 from both default sets lies between the 0.0 and 1.0 passed
                // here.
                FrozenPlateZoneIntersection = new DoubleSetting("FrozenPlateZoneIntersection", "FrozenPlateZoneIntersection",
                    null, 0.0, 1.0, 0.1, defaults.FrozenPlateZoneIntersection);
            }

            /// <summary>
            /// The qualified name points to the enum type, because inside this class
            /// MotionDetectMethod is also the name of a property.
            /// </summary>
            public EnumSetting<Recar2.Core.MotionDetectMethod> MotionDetectMethod { get; }

            public TimeSpanSetting DecisionKeepTimeout { get; }

            public IntegerSetting FrameQueueSize { get; }

            public BooleanSetting IsCopyImagesInMotionsFrames { get; }

            public EnumSetting<Recar2.Core.BlockByPrevDecisionMode> BlockByPrevDecisionMode { get; }

            public BooleanSetting BlockUp { get; }

            public BooleanSetting BlockDown { get; }

            public BooleanSetting BlockUndefined { get; }

            public BooleanSetting FrozenBlockEnabled { get; }

            public IntegerSetting FrozenCounter { get; }

            public DoubleSetting FrozenPlateZoneIntersection { get; }
        }

        /// <summary>
        /// These limits are public, so code outside this class can read them as well as Metadata.
        /// </summary>
        public static class Minimum
        {
            public static readonly TimeSpan DecisionKeepTimeout = TimeSpan.FromSeconds(0);
        }

        public static class Maximum
        {
            public static readonly TimeSpan DecisionKeepTimeout = TimeSpan.FromHours(1);
        }
    }
}
