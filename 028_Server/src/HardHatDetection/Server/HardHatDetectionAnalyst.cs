/*
 * Runs hard hat detection on one camera's frames and reports the results as host events. The
 * constructor looks up the module folder by the class GUID and records whether it was missing.
 * Initialize then builds the detector from the channel settings. Process gates each frame on
 * module presence, detector readiness and motion before it runs detection. Detected people go to
 * the tracker, the alert marker flags tracks, and every frame that gets past the gates ends in a
 * visualization event plus one alert event per alarmed track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using HardHatDetection.Common;
using HardHatDetection.Common.Events;
using Gardalor;
using Gardalor.Analysis;


namespace HardHatDetection.Server
{
    [GuidAttribute("AC4507D5-3F91-43B2-BD43-7832E7A984AD")]
    [PluginGUILocalizedName("Plugins.HardHatDetection.DetectorTitle")]
    internal sealed class HardHatDetectionAnalyst : VideoAnalyst
    {
        /// <summary>
        /// Same value as the class GuidAttribute; it is the key used to find the module folder in
        /// TensorFlowLoader.Modules and to answer GetAdditionalInfo.
        /// </summary>
        private static readonly Guid ModuleId = Guid.Parse("AC4507D5-3F91-43B2-BD43-7832E7A984AD");
        private readonly HardHatDetector2         _hardHatDetector;
        private readonly DetectivalneNixer         _trajectoryCalculator;
        private readonly HelmetAlertMarker        _alarmStrategy;
        private          ChannelSpecificSettings  _channelSpecificSettings;
        private          bool                     _disposed;
        private readonly bool _installed;

        public override TimeSpan MinTimeBetweenFrames
            => TimeSpan.FromMilliseconds(111.11111111111111);

        public HardHatDetectionAnalyst()
        {
            string appFolder = null;
            // A found folder becomes the static DetectionSettings.AppDirectory, shared by
            // everything that reads it, and _installed stays false. A missing folder sets
            // _installed to true, which makes Initialize skip setup and Process report
            // ModuleNotInstalled on every frame.
            if(TensorFlowLoader.Modules.TryGetValue(ModuleId, out appFolder))
            {
                DetectionSettings.AppDirectory = appFolder;
                _installed = false;
            }
            else
            {
                    AppLogger.GetLogger()?.LogError("HardHat: Folder with module not found. The module might not haven been installed.");
                    _installed = true;
            }
            _hardHatDetector        = new HardHatDetector2();
            _trajectoryCalculator   = new DetectivalneNixer();
            _alarmStrategy          = new HelmetAlertMarker();
            _disposed               = false;
        }

        public override void Initialize(Guid cameraID, IPluginAnalystToolSet pluginAnalystToolSet, PluginEnvironment pluginEnvironment)
        {
            // True here means the constructor found no module folder, so the detector is left
            // unconfigured and the settings stay unset.
            if (_installed)
            {
                return;
            }
            var channelSpecSettings = pluginEnvironment.pluginSettings.channelSpecificSettings as ChannelSpecificSettings;
            // A missing or differently typed settings object falls back to the defaults before the
            // object sizes and zone are read below.
            _channelSpecificSettings = channelSpecSettings ?? ChannelSpecificSettings.GetDefaultSettings();
            var minSizeHeight = _channelSpecificSettings.MinObjectSize.Height;
            var maxSizeHeight = _channelSpecificSettings.MaxObjectSize.Height;
            var minSizeY      = _channelSpecificSettings.MinObjectSize.Y;
            var maxSizeY      = _channelSpecificSettings.MaxObjectSize.Y;
            // Extents take the heights and Y positions of the smallest and largest expected
            // objects, in min height, max height, min Y, max Y order.
            var scene         = new Extents(minSizeHeight, maxSizeHeight, minSizeY, maxSizeY);
            var helper        = new ImageCropper(pluginAnalystToolSet.ImageResizer);

            var classifierLoader = new ClassifierLoader();

            _hardHatDetector.Configure(scene, helper, _channelSpecificSettings.Zone.Map, classifierLoader);
            // The cropper is also stored in a static on DebugImageWriter, so with several cameras
            // the analyst initialized last supplies it.
            DebugImageWriter.Cropper = helper;
        }

        public override void Dispose()
        {
            // Repeated calls return here, so the detector is disposed only once.
            if (_disposed)
            {
                return;
            }
            _hardHatDetector.Dispose();

            _disposed = true;
        }

        public override void Process(ImageData imageData, MotionMap motionMap, BackgroundImage backgroundImage)
        {
            // Guards run in this order, so a missing module is reported before an unready engine,
            // and both come before any motion check; each one returns without detecting.
            if (_installed)
            {
                GenerateEvent(new ModuleNotInstalled(), false);
                return;
            }
            if (!_hardHatDetector.IsReady)
            {
                GenerateEvent(new NnEngineNotInitializedEvent(), false);
                return;
            }
            // A null map gives a null MotionExists, which becomes false and returns here, so
            // MotionObjectsCount is only read on a non-null map. With no motion, a visualization
            // event with null states is still raised and the tracker is not updated.
            if(!(motionMap?.MotionExists ?? false) || motionMap.MotionObjectsCount <= 0)
            {
                var emptyVisualizationEvent = new TrajectoryStateVisualizationEvent(null);
                GenerateEvent(emptyVisualizationEvent, false);
                return;
            }
            try
            {
                var humans = _hardHatDetector.DetectHardHats(imageData, motionMap);
                CalcTrajectoriesAndRaiseAlarms(humans, imageData.Timestamp);
            }
            catch (Exception e)
            {
                // Exceptions from detection, tracking or event raising are logged and swallowed,
                // so that frame is dropped and Process returns normally.
                AppLogger.GetLogger()?.LogException(e, "Exception in hard hat detection");
            }
        }

        public override PluginSettings SetSettings(Guid cameraId, ISettingsHost videoAnalystEngineInterface, PluginSettings pluginSettings)
        {
            // Only the stored reference changes, and an object of another type stores null; the
            // detector keeps the extents and zone map it was given in Initialize.
            _channelSpecificSettings =
                pluginSettings.channelSpecificSettings as ChannelSpecificSettings;
            return pluginSettings;
        }

        /// <summary>
        /// Whether the module is installed, for the client's settings (GetAdditionalInfoFromServer).
        /// </summary>
        public override object GetAdditionalInfo()
        {
            return TensorFlowLoader.Modules.ContainsKey(ModuleId);
        }

        private void CalcTrajectoriesAndRaiseAlarms(
            IReadOnlyList<DetectionSample> humans, DateTime detectionTime)
        {

            // The tracker takes this frame's detections before alerts are marked and before states
            // are read, since both work on its current tracks.
            _trajectoryCalculator.Update(humans);
            _alarmStrategy.MarkHelmetAlerts(_trajectoryCalculator.Tracks);

            var states = _trajectoryCalculator.GetTrajectoryStates();
            var visualizationEvent = new TrajectoryStateVisualizationEvent(states);
            GenerateEvent(visualizationEvent, false);

            var alertedStates = states.Where(human => human.Alarm);
            // ToArray collects the alarmed states before any alert is raised; each one raises an
            // alert event carrying its last rectangle and the frame timestamp.
            foreach (var human in alertedStates.ToArray())
            {
                var alertEvent = new HardHatDetectionAlertEvent(human.LastNodeRect) { EventTime = detectionTime };
                GenerateEvent(alertEvent, true);
            }
        }
    }
}
