/*
 * Exposes one video channel's reconnection and recognition-pipeline configuration as separate
 * setting objects and publishes them in a setting repository. They go under the namespace
 * "Kernel.VideoChannel{Id}" and its Motion, Localization, Recognition and Decision sub-namespaces.
 * The constructor builds one settings group per configuration block and wraps some values in
 * adapter settings that convert enum types or split composite values into scalar parts. It
 * registers everything and finally calls Reload. Edits land in the settings objects: Reload copies
 * the channel's current configuration into them, Apply writes snapshots back, and SetDefaults
 * refills them from default parameters without touching the channel. Channels intended as
 * NotProcessing get only the video source settings.
 */
using System;
using Internals;
using Dalledor;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Primitives;
using Dalledor.Setup.Settings;
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Core;
using Recar2.Internal;

namespace Recar2
{
    /// <summary>
    /// Holds no values of its own apart from the group objects. Each public setting either returns
    /// a member of a group or is an adapter whose getter and setter reach a group setting or the
    /// channel at call time, so all views share the same state.
    /// </summary>
    public sealed class VideoChannelSettings
    {
        #region Constructor

        /// <summary>
        /// Steps run in a fixed order: groups, adapters, per-corner and per-dimension settings,
        /// group registration, swapping composite entries for scalar ones, then Reload. Adapters
        /// resolve their target on each call, so it does not matter that they exist before Reload
        /// fills the groups.
        /// </summary>
        internal VideoChannelSettings(VideoChannel channel, SettingRepository repository)
        {
            _channel = channel;
            _repository = repository;
            // Created for every channel, so the VideoSource properties, Reload, Apply and
            // SetDefaults can always use it.
            _videoSourceSettings = new VideoSourceSettings();

            // For a channel intended as NotProcessing this whole block is skipped: the algorithm
            // groups and adapter properties stay null and nothing is registered in the repository.
            if (_channel.Intended != ChannelIntend.NotProcessing)
            {               
                // The process unit group and the decision group below are built from the channel's
                // Mode, so their defaults differ by mode; SetDefaults uses the same mode-dependent
                // defaults.
                _processUnitSettings = new ProcessUnitSettings(_channel.Mode);
                _compositeSettings = new CompositeAlgorithmSettings();
                _convenientAlgSettings = new ConvenientAlgorithmSettings();
                _motionSettings = new MotionDetectionAlgSettings();
                _plateLocalizationSettings = new PlateLocalizationAlgSettings();
                _recogStencilSettings = new RecogStencilAlgSettings();
                _decisionAlgSettings = new DecisionAlgSettings(DecisionAlgParameters.GetDefaults(_channel.Mode));

                // Presents the single ROI polygon as a one-element array of polygons. On write
                // only the first polygon is kept and any others are dropped, while an empty outer
                // array stores the default polygon instead. For example, writing new PointF[0][]
                // stores ConvenientAlgorithmParameters.Defaults.Roi.Points.
                Roi = new Setting<PointF[][]>(new GetAndSetSettingValueStorage<PointF[][]>(
                    () => new[] { _convenientAlgSettings.Roi.Value.Points },
                    point =>
                        {
                            _convenientAlgSettings.Roi.Value =
                                new AreaF(point.Length != 0 ? point[0] : ConvenientAlgorithmParameters.Defaults.Roi.Points);
                        }), "Roi", "Roi", null, true, new []{ _convenientAlgSettings.Roi.Default.Points});

                // Converts between the public ZoneSizeMode and the convenient group's internal
                // plate size mode on every read and write, with Relative as the default.
                RealZoneSizeMode = new EnumSetting<ZoneSizeMode>(new GetAndSetSettingValueStorage<ZoneSizeMode>(
                    () => _convenientAlgSettings.PlateSizeMode.Value.FromInternal(),
                    mode => _convenientAlgSettings.PlateSizeMode.Value = mode.ToInternal()), 
                    "RealZoneSizeMode", "RealZoneSizeMode", null , true, ZoneSizeMode.Relative);

                // Unlike the other adapters this one reads and writes the channel property
                // directly. A write takes effect at once without Apply, and Reload or SetDefaults
                // leave it unchanged. It is registered in the root namespace further down.
                IsColorImageEnabled = new BooleanSetting(new GetAndSetSettingValueStorage<bool>(
                    () => _channel.IsColorImageEnabled, 
                    value => _channel.IsColorImageEnabled = value),
                    "IsColorImageEnabled", "IsColorImageEnabled", null, false);

                // Converts the recognition group's internal zone search method to the public enum;
                // the default comes from the recognition algorithm defaults.
                ZoneSearchMethod = new EnumSetting<ZoneSearchMethod>(new GetAndSetSettingValueStorage<ZoneSearchMethod>(
                    () => _recogStencilSettings.ZoneSearchMethod.Value.FromInternal(),
                    val => _recogStencilSettings.ZoneSearchMethod.Value = val.ToInternal()),
                     "ProcessStrategy", "ProcessStrategy",
                     null, true, RecogStencilAlgParameters.Defaults.ZoneSearchMethod.FromInternal());

                // Maps the public processing strategy onto the composite group's localization
                // strategy, with the default taken from the composite defaults.
                ProcessStrategy = new EnumSetting<ProcessingStrategy>(new GetAndSetSettingValueStorage<ProcessingStrategy>(
                    () => _compositeSettings.LocalizationStrategy.Value.FromInternal(),
                    val => _compositeSettings.LocalizationStrategy.Value = val.ToInternal()),
                     "ProcessStrategy", "ProcessStrategy",
                     null, true, CompositeAlgorithmParameters.Defaults.ProcessingStrategy.Localization.FromInternal());

                // Root namespace for every registration of this channel; channel Id 3, for
                // example, gives "Kernel.VideoChannel3". Group registrations below append .Motion,
                // .Localization, .Recognition or .Decision.
                var nameSpace = string.Format("Kernel.VideoChannel{0}", _channel.Id);

                // Each default zone corner gets its own X and Y entry, for example ZoneX0 and
                // ZoneY0. The number of entries is fixed by the default polygon's corner count,
                // not by the current Roi. A corner missing from the current Roi reads as its
                // default value and ignores writes.
                for (var index = 0; index < Roi.Default[0].Length; index++)
                {
                    // Copy of the loop variable, because the lambdas below capture it. Capturing
                    // index itself would leave every getter and setter seeing the single for-loop
                    // variable's final value.
                    var zoneIndex = index;

                    // Bounded to 0..1 in steps of 0.01. A write builds a new PointF from the new X
                    // and the corner's current Y; when the corner is absent from the current Roi
                    // the write does nothing.
                    var xCoordinateSetting = new FloatSetting(new GetAndSetSettingValueStorage<float>(
                        () => zoneIndex < Roi.Value[0].Length ? Roi.Value[0][zoneIndex].X : Roi.Default[0][zoneIndex].X,
                        val => { if (zoneIndex < Roi.Value[0].Length) Roi.Value[0][zoneIndex] = new PointF(val, Roi.Value[0][zoneIndex].Y); }),
                        "ZoneX" + zoneIndex, "ZoneX" + zoneIndex,
                        null, true, "", 0, 1, 0.01f, Roi.Default[0][zoneIndex].X);

                    _repository.RegisterParameter(nameSpace, xCoordinateSetting);

                    // Same as the X setting, but a write keeps the corner's current X and replaces
                    // Y.
                    var yCoordinateSetting = new FloatSetting(new GetAndSetSettingValueStorage<float>(
                        () => zoneIndex < Roi.Value[0].Length ? Roi.Value[0][zoneIndex].Y : Roi.Default[0][zoneIndex].Y,
                        val => { if (zoneIndex < Roi.Value[0].Length) Roi.Value[0][zoneIndex] = new PointF(Roi.Value[0][zoneIndex].X, val); }),
                        "ZoneY" + zoneIndex, "ZoneY" + zoneIndex,
                        null, true, "", 0, 1, 0.01f, Roi.Default[0][zoneIndex].Y);

                    _repository.RegisterParameter(nameSpace, yCoordinateSetting);
                }

                // Splits MinPlateSize into a width and a height, each bounded 0..1 in steps of
                // 0.01. Each write rebuilds the SizeD and keeps the other dimension: size (0.2,
                // 0.1) with width set to 0.3 becomes (0.3, 0.1). The Min defaults come from
                // RealPlateSize1 and the Max defaults from RealPlateSize2.
                MinPlateWidth = new DoubleSetting(new GetAndSetSettingValueStorage<double>(
                    () => MinPlateSize.Value.Width,
                    val => MinPlateSize.Value = new SizeD(val, MinPlateSize.Value.Height)),
                    "MinPlateWidth",
                    "MinPlateWidth",
                    null, true, "", 0, 1, 0.01,
                    ConvenientAlgorithmParameters.Defaults.RealPlateSize1.Position.Width);

                MinPlateHeight = new DoubleSetting(new GetAndSetSettingValueStorage<double>(
                    () => MinPlateSize.Value.Height,
                    val => MinPlateSize.Value = new SizeD(MinPlateSize.Value.Width, val)),
                    "MinPlateHeight",
                    "MinPlateHeight",
                    null, true, "", 0, 1, 0.01,
                    ConvenientAlgorithmParameters.Defaults.RealPlateSize1.Position.Height);

                // Same pattern as the Min pair, over MaxPlateSize.
                MaxPlateWidth = new DoubleSetting(new GetAndSetSettingValueStorage<double>(
                    () => MaxPlateSize.Value.Width,
                    val => MaxPlateSize.Value = new SizeD(val, MaxPlateSize.Value.Height)),
                    "MaxPlateWidth",
                    "MaxPlateWidth",
                    null, true, "", 0, 1, 0.01,
                    ConvenientAlgorithmParameters.Defaults.RealPlateSize2.Position.Width);

                MaxPlateHeight = new DoubleSetting(new GetAndSetSettingValueStorage<double>(
                    () => MaxPlateSize.Value.Height,
                    val => MaxPlateSize.Value = new SizeD(MaxPlateSize.Value.Width, val)),
                    "MaxPlateHeight",
                    "MaxPlateHeight",
                    null, true, "", 0, 1, 0.01,
                    ConvenientAlgorithmParameters.Defaults.RealPlateSize2.Position.Height);

                // Only the scalar parts are registered; the composite MinPlateSize and
                // MaxPlateSize are removed from this namespace further down.
                _repository.RegisterParameter(nameSpace, MinPlateWidth);
                _repository.RegisterParameter(nameSpace, MinPlateHeight);
                _repository.RegisterParameter(nameSpace, MaxPlateWidth);
                _repository.RegisterParameter(nameSpace, MaxPlateHeight);

                // Publishes the TimeSpan setting as whole milliseconds. Reads truncate through the
                // int cast, so 1500.7 ms reads as 1500, and writes convert back with
                // TimeSpan.FromMilliseconds. Minimum, maximum, step and default are copied from
                // the TimeSpan setting once, at construction.
                var decisionTimeoutSetting = new IntegerSetting(new GetAndSetSettingValueStorage<int>(
                    () => (int)DecisionKeepTimeout.Value.TotalMilliseconds,
                    val => DecisionKeepTimeout.Value = TimeSpan.FromMilliseconds(val)),
                    "DecisionKeepTimeout", "DecisionKeepTimeout", null, true, "",
                    (int)DecisionKeepTimeout.Minimum.TotalMilliseconds,
                    (int)DecisionKeepTimeout.Maximum.TotalMilliseconds,
                    (int)DecisionKeepTimeout.Step.TotalMilliseconds, (int)DecisionKeepTimeout.Default.TotalMilliseconds);

                // The same millisecond wrapper over the decision group's DecisionTimeout,
                // registered later under the .Decision namespace.
                var prevDecisionBlockTimeout = new IntegerSetting(new GetAndSetSettingValueStorage<int>(
                    () => (int)DecisionTimeout.Value.TotalMilliseconds,
                    val => DecisionTimeout.Value = TimeSpan.FromMilliseconds(val)),
                    "DecisionTimeout", "DecisionTimeout", null, true, "",
                    (int)DecisionTimeout.Minimum.TotalMilliseconds, (int)DecisionTimeout.Maximum.TotalMilliseconds,
                    (int)DecisionTimeout.Step.TotalMilliseconds, (int)DecisionTimeout.Default.TotalMilliseconds);

                // The same wrapper over MotionTimeout, also placed under .Decision.
                var motionTimeoutSetting = new IntegerSetting(new GetAndSetSettingValueStorage<int>(
                    () => (int)MotionTimeout.Value.TotalMilliseconds,
                    val => MotionTimeout.Value = TimeSpan.FromMilliseconds(val)),
                    "MotionTimeout", "MotionTimeout", null, true, "",
                    (int)MotionTimeout.Minimum.TotalMilliseconds, (int)MotionTimeout.Maximum.TotalMilliseconds,
                    (int)MotionTimeout.Step.TotalMilliseconds, (int)MotionTimeout.Default.TotalMilliseconds);

                // Formatting with "{0}" yields nameSpace unchanged, so the process unit, composite
                // and convenient groups all share the root namespace.
                RegisterSettings(string.Format("{0}", nameSpace), _processUnitSettings);
                RegisterSettings(string.Format("{0}", nameSpace), _compositeSettings);
                RegisterSettings(string.Format("{0}", nameSpace), _convenientAlgSettings);
                _repository.RegisterParameter(nameSpace, IsColorImageEnabled);

                // Each pipeline phase group gets its own sub-namespace below the channel root.
                RegisterSettings(string.Format("{0}.Motion", nameSpace), _motionSettings);
                RegisterSettings(string.Format("{0}.Localization", nameSpace), _plateLocalizationSettings);
                RegisterSettings(string.Format("{0}.Recognition", nameSpace), _recogStencilSettings);
                RegisterSettings(string.Format("{0}.Decision", nameSpace), _decisionAlgSettings);

                // Runs after the group registrations so those registrations cannot come after
                // these removals. The composite ROI, plate size and TimeSpan settings are taken
                // out of the namespaces their groups were registered under, and the scalar or
                // millisecond replacements are registered next.
                _repository.UnregisterParameter(nameSpace, Roi);
                _repository.UnregisterParameter(nameSpace, MinPlateSize);
                _repository.UnregisterParameter(nameSpace, MaxPlateSize);
                _repository.UnregisterParameter(nameSpace, DecisionKeepTimeout);
                _repository.UnregisterParameter(string.Format("{0}.Decision", nameSpace), DecisionTimeout);
                _repository.UnregisterParameter(string.Format("{0}.Decision", nameSpace), MotionTimeout);
                
                // DecisionKeepTimeout belongs to the process unit group, so its replacement stays
                // in the root namespace, while the two decision-group timeouts go under .Decision.
                _repository.RegisterParameter(nameSpace, decisionTimeoutSetting);
                _repository.RegisterParameter(string.Format("{0}.Decision", nameSpace), prevDecisionBlockTimeout);
                _repository.RegisterParameter(string.Format("{0}.Decision", nameSpace), motionTimeoutSetting);
            }

            // Runs for every channel and fills the groups from the channel's current
            // configuration; the adapters built above read through to these groups, so they show
            // the loaded values.
            Reload();
        }

        #endregion //Constructor

        #region Fields and properties

        private readonly VideoChannel _channel;
        private readonly SettingRepository _repository;
        /// <summary>
        /// The algorithm groups are assigned only for processing channels and stay null otherwise,
        /// whereas _videoSourceSettings is always set.
        /// </summary>
        private readonly ProcessUnitSettings _processUnitSettings;
        private readonly ConvenientAlgorithmSettings _convenientAlgSettings;
        private readonly CompositeAlgorithmSettings _compositeSettings;
        private readonly MotionDetectionAlgSettings _motionSettings;
        private readonly PlateLocalizationAlgSettings _plateLocalizationSettings;
        private readonly RecogStencilAlgSettings _recogStencilSettings;
        private readonly DecisionAlgSettings _decisionAlgSettings;
        private readonly VideoSourceSettings _videoSourceSettings;

        /// <summary>
        /// Scalar adapters over MinPlateSize and MaxPlateSize, used only for registration in the
        /// repository.
        /// </summary>
        private readonly IIntervalSetting<double> MinPlateWidth;
        private readonly IIntervalSetting<double> MaxPlateWidth;
        private readonly IIntervalSetting<double> MaxPlateHeight;
        private readonly IIntervalSetting<double> MinPlateHeight;

        /// <summary>
        /// Public field assigned only for processing channels; its getter and setter are built in
        /// the constructor.
        /// </summary>
        public ISetting<PointF[][]> Roi;
        public IRestrictedSetting<MotionDetectMethod> MotionDetectMethod
        {
            get { return _processUnitSettings.MotionDetectMethod; }
        }
        public IIntervalSetting<double> CoefMinThreshold
        {
            get{ return _motionSettings.CoefMinThreshold; }
        }

        public IIntervalSetting<double> CoefMaxThreshold
        {
            get{ return _motionSettings.CoefMaxThreshold; }
        }
            
        public IRestrictedSetting<ZoneSizeMode> RealZoneSizeMode { get; private set; }

        /// <summary>
        /// Writes here are seen by MinPlateWidth and MinPlateHeight, which read this setting on
        /// every call.
        /// </summary>
        public ISetting<SizeD> MinPlateSize
        {
            get{ return _convenientAlgSettings.RealZone1; }
        }
        
        public ISetting<SizeD> MaxPlateSize
        {
            get{ return _convenientAlgSettings.RealZone2; }
        }

        public IRestrictedSetting<bool> IsProcessAllMatrixes
        {
            get{ return _convenientAlgSettings.IsProcessAllMatrixes; }
        }

        public IRestrictedSetting<bool> IsColorImageEnabled { get; private set; }

        public IIntervalSetting<int> FrameQueueSize
        {
            get { return _processUnitSettings.FrameQueueSize; }
        }

        public IRestrictedSetting<BlockByPrevDecisionMode> BlockByPrevDecisionMode
        {
            get { return _processUnitSettings.BlockByPrevDecisionMode; }
        }

        public IRestrictedSetting<bool> BlockDirectionUp
        {
            get { return _processUnitSettings.BlockUp; }
        }

        public IRestrictedSetting<bool> BlockDirectionDown
        {
            get { return _processUnitSettings.BlockDown; }
        }

        public IRestrictedSetting<bool> BlockDirectionUndefined
        {
            get { return _processUnitSettings.BlockUndefined; }
        }
        
        public IRestrictedSetting<ProcessingStrategy> ProcessStrategy { get; private set; }

        public IRestrictedSetting<ZoneSearchMethod> ZoneSearchMethod { get; private set; }

        public IIntervalSetting<int> LocalizationBrightStep
        {
            get { return _recogStencilSettings.LocalizationBrightStep; }
        }

        public IIntervalSetting<int> RecognitionBrightStep
        {
            get { return _recogStencilSettings.RecognitionBrightStep; }
        }

        public IRestrictedSetting<bool> MakeUnrecogDecisionByMotion
        {
            get { return _decisionAlgSettings.MakeUnrecogDecisionByMotion; }
        }

        public IIntervalSetting<int> MaxAllowedUnrecognizedChars
        {
            get { return _decisionAlgSettings.MaxAllowedUnrecognizedChars; }
        }

        /// <summary>
        /// Removed from the repository in favour of the millisecond wrapper, but still reachable
        /// here as a TimeSpan; the same holds for DecisionTimeout and MotionTimeout.
        /// </summary>
        public IIntervalSetting<TimeSpan> DecisionKeepTimeout
        {
            get { return _processUnitSettings.DecisionKeepTimeout; }
        }

        public IIntervalSetting<TimeSpan> DecisionTimeout
        {
            get { return _decisionAlgSettings.DecisionTimeout; }
        }

        public IIntervalSetting<int> MinDecisionFrames
        {
            get { return _decisionAlgSettings.MinDecisionFrames; }
        }

        public IIntervalSetting<int> MaxDecisionFrames
        {
            get { return _decisionAlgSettings.MaxDecisionFrames; }
        }

        public IIntervalSetting<int> MinUnrecogDecisionFrames
        {
            get { return _decisionAlgSettings.MinUnrecogDecisionFrames; }
        }

        public IIntervalSetting<int> FrameNumberFromDetectMotion
        {
            get { return _decisionAlgSettings.FrameNumberFromDetectMotion; }
        }

        public IIntervalSetting<double> MaxProbDifference
        {
            get { return _decisionAlgSettings.MaxProbDifference; }
        }

        public IIntervalSetting<double> MinDecisionThreshold
        {
            get { return _decisionAlgSettings.MinDecisionThreshold; }
        }

        public IIntervalSetting<TimeSpan> MotionTimeout
        {
            get { return _decisionAlgSettings.MotionTimeout; }
        }


        /// <summary>
        /// Video source settings exist for every channel, including NotProcessing ones.
        /// </summary>
        public IRestrictedSetting<bool> VideoSourceCyclicReconnection
        {
            get { return _videoSourceSettings.CyclicReconnection; }
        }

        public IIntervalSetting<TimeSpan> VideoSourceCyclicReconnectionTimeout
        {
            get { return _videoSourceSettings.CyclicReconnectionTimeout; }
        }

        public IRestrictedSetting<bool> VideoSourceReconnection
        {
            get { return _videoSourceSettings.Reconnection; }
        }

        public IIntervalSetting<TimeSpan> VideoSourceUpdateMatrixTimeout
        {
            get { return _videoSourceSettings.UpdateMatrixTimeout; }
        }

        public IIntervalSetting<TimeSpan> VideoSourceReconnectionTimeout
        {
            get { return _videoSourceSettings.ReconnectionTimeout; }
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Overwrites unapplied edits with the channel's current configuration. Reconnection
        /// parameters are always fetched, and for processing channels each group fetches from the
        /// matching block of the process unit configuration. IsColorImageEnabled is not part of
        /// this, since it lives on the channel.
        /// </summary>
        public void Reload()
        {
            _videoSourceSettings.Fetch(_channel.Features.Get<ReconnectionFeature>().Parameters);
            if (_channel.Intended != ChannelIntend.NotProcessing)
            {
                var processUnitConfig = _channel.ProcessUnit.Configuration;

                _processUnitSettings.Fetch(processUnitConfig.Parameters);
                _compositeSettings.Fetch(processUnitConfig.CompositeConfiguration.CompositeAlgorithmConfiguration.Parameters);
                _convenientAlgSettings.Fetch(processUnitConfig.CompositeConfiguration.ConvenientAlgorithmConfiguration.Parameters);
                _motionSettings.Fetch(processUnitConfig.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters);
                _plateLocalizationSettings.Fetch(processUnitConfig.CompositeConfiguration.PlateLocalizationPhaseConfiguration.Parameters);
                _recogStencilSettings.Fetch(processUnitConfig.CompositeConfiguration.PlateRecognitionPhaseConfiguration.Parameters);
                _decisionAlgSettings.Fetch(processUnitConfig.CompositeConfiguration.DecisionPhaseConfiguration.Parameters);  
            }
        }

        /// <summary>
        /// Mirror of Reload: each group's current values are written back as a snapshot into the
        /// same configuration block it was fetched from. Until Apply runs, edits to group settings
        /// do not reach the channel, except IsColorImageEnabled, which writes through immediately.
        /// </summary>
        public void Apply()
        {
            _channel.Features.Get<ReconnectionFeature>().Parameters = _videoSourceSettings.GetParameters();

            if (_channel.Intended != ChannelIntend.NotProcessing)
            {
                var processUnitConfig = _channel.ProcessUnit.Configuration;

                processUnitConfig.Parameters = _processUnitSettings.GetSnapshot();
                processUnitConfig.CompositeConfiguration.CompositeAlgorithmConfiguration.Parameters = _compositeSettings.GetSnapshot();
                processUnitConfig.CompositeConfiguration.ConvenientAlgorithmConfiguration.Parameters = _convenientAlgSettings.GetSnapshot();
                processUnitConfig.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters = _motionSettings.GetSnapshot();
                processUnitConfig.CompositeConfiguration.PlateLocalizationPhaseConfiguration.Parameters = _plateLocalizationSettings.GetSnapshot();
                processUnitConfig.CompositeConfiguration.PlateRecognitionPhaseConfiguration.Parameters = _recogStencilSettings.GetSnapshot();
                processUnitConfig.CompositeConfiguration.DecisionPhaseConfiguration.Parameters = _decisionAlgSettings.GetSnapshot();
            }
        }

        /// <summary>
        /// Resets only the settings objects to default parameters; the channel itself is unchanged
        /// until Apply. Process unit and decision defaults depend on the channel's Mode, as in the
        /// constructor.
        /// </summary>
        public void SetDefaults()
        {
            _videoSourceSettings.Fetch(ReconnectionFeatureParameters.Defaults);

            if (_channel.Intended != ChannelIntend.NotProcessing)
            {
                _processUnitSettings.Fetch(ProcessUnitParameters.GetDefaults(_channel.Mode));
                _convenientAlgSettings.Fetch(ConvenientAlgorithmParameters.Defaults);
                _compositeSettings.Fetch(CompositeAlgorithmParameters.Defaults);
                _motionSettings.Fetch(MotionDetectionAlgParameters.Defaults);
                _plateLocalizationSettings.Fetch(PlateLocalizationAlgParameters.Defaults);
                _recogStencilSettings.Fetch(RecogStencilAlgParameters.Defaults);
                _decisionAlgSettings.Fetch(DecisionAlgParameters.GetDefaults(_channel.Mode));    
            }
        }

        /// <summary>
        /// Registers every setting a group exposes under one namespace; the constructor calls it
        /// once per algorithm group.
        /// </summary>
        private void RegisterSettings(string nameSpace, IAlgorithmSettings settings)
        {
            foreach (var algSetting in settings.Settings)
            {
                _repository.RegisterParameter(nameSpace, algSetting);
            }
        }

        #endregion
    }
}
