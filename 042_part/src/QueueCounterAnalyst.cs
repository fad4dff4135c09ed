/*
 * Runs queue counting on one video channel through a shared detection engine. The constructor
 * finds the installed module folder, and Initialize registers each configured zone with the engine
 * and builds a mask region for it. Process crops each frame to every region and hands the crops to
 * the engine. Results come back through the engine's FrameProcessed event, where OnFrameProcessed
 * may smooth the count, emits a visualization event and sends count and alert events on their own
 * time limits. Dispose unsubscribes and removes the zones it added.
 */
extern alias Part062;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis;
using Localization;
using QueueCounter.Common;
using QueueCounter.Common.Events;
using TensorFlowLoader = Part062::TensorFlowLoader;

[Guid("35FC4843-AE5F-4954-8C38-B899224ED576")]
[PluginGUILocalizedName("Plugins.QueueCounter.QueueCounterPluginName")]
[PluginHasSettings]
internal sealed class QueueCounterAnalyst : VideoAnalyst
{
    /// <summary>
    /// Same value as the class Guid attribute; it is the key for the loaded-module lookup in both
    /// the constructor and GetAdditionalInfo.
    /// </summary>
    private static readonly Guid ModuleId = Guid.Parse("35FC4843-AE5F-4954-8C38-B899224ED576");
    private readonly bool _debugVisualization;
    /// <summary>
    /// Set once here; when true, Initialize does nothing and every Process only reports the
    /// module as not installed.
    /// </summary>
    private readonly bool _moduleMissing;
    private readonly List<QueueDetectionZone> _detectionZones;
    private readonly List<PolygonMaskRegion> _maskRegions;
    private string _channelName;
    private ChannelSpecificSettings _settings;
    private QueueDetectionEngine _engine;
    /// <summary>
    /// Starting at MinValue makes the first count event due at once; one timestamp serves all zones
    /// of this analyst.
    /// </summary>
    private DateTime _lastCountEventTime;
    /// <summary>
    /// Like the count timer, one alert timestamp is shared by every zone, so an alert in one zone
    /// holds back alerts in the others.
    /// </summary>
    private DateTime _lastAlertTime;

    public QueueCounterAnalyst()
    {
        string moduleFolder;
        if (TensorFlowLoader.Modules.TryGetValue(ModuleId, out moduleFolder))
        {
            // Static, so the folder is set for every user of DetectorConstants, not just this
            // instance.
            DetectorConstants.ModuleFolder = moduleFolder;
            _moduleMissing = false;
        }
        else
        {
            LogProvider.GetLogger()?
                .LogError("QueueCounter: Folder with module not found. The module might not haven been installed.");
            _moduleMissing = true;
        }
        _detectionZones = new List<QueueDetectionZone>();
        _maskRegions = new List<PolygonMaskRegion>();
        _lastCountEventTime = DateTime.MinValue;
        _lastAlertTime = DateTime.MinValue;
        // Only the first item of the debug config tuple is used; it picks debug boxes over plain
        // visualization in OnFrameProcessed.
        _debugVisualization = DetectionLogger.ReadDebugConfig().Item1;
    }

    public override TimeSpan MinTimeBetweenFrames
    {
        // Asks for frames at least 500 ms apart.
        get { return TimeSpan.FromMilliseconds(500); }
    }

    public override void
        Initialize(Guid channelId, IPluginAnalystToolSet toolSet, PluginEnvironment pluginEnvironment)
    {
        if (_moduleMissing)
            return;

        var channelSettings = pluginEnvironment.pluginSettings.channelSpecificSettings as ChannelSpecificSettings;
        // Falls back to defaults when the settings are null or of another type.
        _settings = channelSettings ?? ChannelSpecificSettings.GetDefaultSettings();
        // The engine is a single shared instance, so its FrameProcessed event may report zones
        // this analyst never added; OnFrameProcessed filters them by id.
        _engine = QueueDetectionEngine.Instance;

        // Without an initialized engine no handler or zones are registered; Process then
        // reports the engine state instead of using the empty lists.
        if (!_engine.IsInitialized)
            return;

        _engine.FrameProcessed += OnFrameProcessed;
        _detectionZones.AddRange(_settings.DetectionZones);
        foreach (var zone in _detectionZones)
        {
            _engine.AddZone(zone.Id);
            var region = new PolygonMaskRegion(zone.Id,
                zone.Name,
                zone.Contour.Points,
                zone.Sensitivity,
                zone.MaxAllowedCount,
                zone.SmoothingMode,
                zone.ShouldAlertOnMaxCount);
            _maskRegions.Add(region);
        }

        // Uses the channel Guid as text when no config reader or channel is found.
        _channelName =
            toolSet.ConfigReader?.FindChannel(channelId)?.Name
            ?? channelId.ToString();
    }

    public override void
        Process(ImageData imageData, MotionMap motionMap, BackgroundImage backgroundImage)
    {
        if (_moduleMissing)
        {
            GenerateEvent(new ModuleNotInstalledEvent(), false);
            return;
        }

        if (!_engine.IsInitialized)
        {
            GenerateEvent(new NnEngineNotInitializedEvent(), false);
            return;
        }

        foreach (var region in _maskRegions.Where(_ => _ != null))
        {
            var maskedImage =
                ImageMasker.CropToRegion(imageData, region);
            var channelFrame = new
                ChannelFrame(_channelName,
                    region.Id, maskedImage,
                    region.Sensitivity);
            // Each call gives the engine the latest crop for that zone id; results arrive later
            // through OnFrameProcessed, not from this call.
            _engine.ReplaceZone(channelFrame);
        }
    }

    public override PluginSettings SetSettings(Guid channelId, ISettingsHost settingsHost,
        PluginSettings settings)
    {
        return settings;
    }

    public override void Dispose()
    {
        if (_engine == null)
            return;

        _engine.FrameProcessed -= OnFrameProcessed;
        foreach (var zone in _detectionZones)
            _engine.RemoveZone(zone.Id);
    }

    public override object GetAdditionalInfo()
    {
        // Checks the module table again instead of reading _moduleMissing.
        return (bool?)TensorFlowLoader.Modules.ContainsKey(ModuleId);
    }

    private void OnFrameProcessed(FrameResult frame)
    {
        // Results for zones this analyst does not own find no region and are dropped.
        var region = _maskRegions.FirstOrDefault(_=>_.Id == frame.ZoneId);
        if (region == null)
            return;

        var count = frame.Detections.Count;
        ZoneInfo zoneInfo;
        // Counts 3, 4 and 4 in the window average 3.67 and round to 4; Math.Round rounds halves to
        // even, so 2.5 becomes 2.
        if (region.SmoothingInterval != TimeSpan.Zero)
        {
            region.AddSample(new KeyValuePair<DateTime, int>(frame.Timestamp, count), region.SmoothingInterval);
            var recentCounts =
                region.RecentCounts;
            count =
                (int)Math.Round(SampleAverager.Average(
                    recentCounts));
        }
        zoneInfo = new ZoneInfo(region.Id, region.Name,
            region.PolygonPoints,
            count,
            region.ZoneState);

        if (_debugVisualization) {
            var boxes = frame
                .Detections.Select(box => Detection.ToRect(box)).ToList();
            var debugEvent = new DebugVisualizationEvent(boxes, zoneInfo);
            GenerateEvent(debugEvent, false);
        } else {
            var visualizationEvent = new VisualizationEvent(zoneInfo);
            GenerateEvent(visualizationEvent, false);
        }

        SendQueueCount(zoneInfo,
            frame.Timestamp);
        SendAlertIfNeeded(region.ShouldAlertOnMaxCount,
            region.MaxAllowedCount,
            zoneInfo,
            frame.Timestamp);
    }

    private void SendQueueCount(ZoneInfo zoneInfo, DateTime time)
    {
        var zone = zoneInfo;
        var elapsed = time - _lastCountEventTime;
        // Must be strictly more than 10 seconds.
        var isDue = elapsed.TotalSeconds > 10;
        if (isDue == false)
            return;
        // Single throws if the id is missing or appears twice; the index follows the configured
        // zone order, so zone 1 with 7 people gives "1:7;".
        var queueDetectionZone = _detectionZones.Single(_=>_.Id == zone.Id);
        int index = _detectionZones.IndexOf(queueDetectionZone);
        var message = $"{index}:{ zone.CurrentCount};";
        var countEvent = new QueueCountEvent(message);
        GenerateEvent(countEvent, false);
        _lastCountEventTime = time;
    }

    private void SendAlertIfNeeded(bool shouldAlert, int maxAllowedCount, ZoneInfo zoneInfo,
        DateTime time)
    {
        if (shouldAlert == false)
            return;
        // Only a count above the limit alerts; a count equal to it does not.
        if (zoneInfo.CurrentCount <= maxAllowedCount)
            return;
        var elapsed = time -
                                              _lastAlertTime;
        var isDue = elapsed.TotalSeconds > 120;
        if (isDue == false)
            return;

        var alertEvent = new QueueCountAlertEvent("")
            { ZoneName = zoneInfo.Name, EventTime = time };
        // This is the only event here raised with true as the second argument.
        GenerateEvent(alertEvent, true);
        _lastAlertTime = time;
    }
}
