using System;
using System.Windows;
using Analysis.Bricks.TrackerPluginNS;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Analysis;

public delegate void ClusterSizeCallback(Size clusterSize);

/// <summary>
/// The channel and settings that the people counter's analysis runs with.
/// </summary>
public class PeopleCountingAnalysis
{
    public PeopleCountingAnalysis(Guid channelId, ChannelSettings settings)
    {
        ChannelId = channelId;
        Settings = settings;
    }

    public Guid ChannelId { get; }

    public ChannelSettings Settings { get; }
}

/// <summary>
/// What the people counter's engine keeps of a channel: its archive (where the totals go on from) and the channel
/// and settings it counts for.
/// </summary>
public class PeopleCountingAnalystStateStore : CountingDataProcessor
{
    public void Init(Gardalor.Archiving.IArchiveEventsReader archiveEventsReader)
    {
        ArchiveEventsReader = archiveEventsReader;
    }

    /// <summary>Takes the channel and settings of the analysis.</summary>
    public void ComputeDelays(PeopleCountingAnalysis analysis)
    {
        ChannelId = analysis.ChannelId;
        Settings = analysis.Settings;
    }
}

/// <summary>
/// The counting line of the channel's alert as the settings dialog draws it: its two ends, a person's size (fractions
/// of the frame), which way across is entering, and how the flow is taken.
/// </summary>
public class PeopleCountingZone
{
    public PeopleCountingZone(Point linePoint1, Point linePoint2, Size clusterSize, bool isFirstDirectionEnter,
        bool fullFrameOpticalFlow, double sensitivity)
    {
        LinePoint1 = linePoint1;
        LinePoint2 = linePoint2;
        ClusterSize = clusterSize;
        IsFirstDirectionEnter = isFirstDirectionEnter;
        FullFrameOpticalFlow = fullFrameOpticalFlow;
        Sensitivity = sensitivity;
    }

    public Point LinePoint1 { get; }
    public Point LinePoint2 { get; }
    public Size ClusterSize { get; }
    public bool IsFirstDirectionEnter { get; }
    public bool FullFrameOpticalFlow { get; }
    public double Sensitivity { get; }

    /// <summary>Whether the flow is taken on the whole frame (true) or on a strip along the line.</summary>
    public bool GetMode() => FullFrameOpticalFlow;
}

/// <summary>
/// The people counter of a channel: counts the people crossing its alert's line from the frames, keeps the totals
/// and raises the counting events (through its counting tracker).
/// </summary>
public sealed class PeopleCountingEngine : IDisposable
{
    private readonly AlertSettings _alert;
    private readonly PeopleCountingTracker _tracker;
    private ClusterSizeCallback _clusterSizeChanged;

    public PeopleCountingEngine(ChannelSettings settings, PeopleCountingAnalystStateStore state, bool configuratorMode)
    {
        _alert = settings.Alerts[0];
        _tracker = new PeopleCountingTracker(settings, state, configuratorMode);
    }

    public event GenerateEventDelegate GenerateEvent
    {
        add { _tracker.GenerateEvent += value; }
        remove { _tracker.GenerateEvent -= value; }
    }

    public void AddCountHandler(CountChangedDelegate handler) => _tracker.CountChanged += handler;

    public void RemoveCountHandler(CountChangedDelegate handler) => _tracker.CountChanged -= handler;

    public void AddClusterSizeHandler(ClusterSizeCallback handler) => _clusterSizeChanged += handler;

    public void RemoveClusterSizeHandler(ClusterSizeCallback handler) => _clusterSizeChanged -= handler;

    /// <summary>The patch-search flow takes a background where there is one, and counts without.</summary>
    public bool RequiresBackground() => false;

    /// <summary>True when nobody takes the engine's events any more.</summary>
    public bool ShouldReattachEvents() => _tracker.HasNoSubscribers();

    public void ProcessFrame(ImageData image, BackgroundImage background)
    {
        if (_tracker.IsEnabledForMethod())
            _tracker.ProcessImage(image, background);
    }

    public object HandleCommand(object command) => _tracker.GetSettingsForCommand(command);

    public PeopleCountingZone GetZone()
    {
        var config = _tracker.Config;
        return new PeopleCountingZone(config.Point_1, config.Point_2, config.DesirableSize,
            _alert.IsFirstDirectionEnter_PeopleCounting, config.IsManual, config.Sensitivity);
    }

    /// <summary>Counts on the zone's line from now on (a changed line starts the count over).</summary>
    public void SetZone(PeopleCountingZone zone)
    {
        _alert.IsFirstDirectionEnter_PeopleCounting = zone.IsFirstDirectionEnter;
        var config = new SearchFlowSettings
        {
            Point_1 = zone.LinePoint1,
            Point_2 = zone.LinePoint2,
            NumPoints = _tracker.Config.NumPoints,
            DesirableSize = zone.ClusterSize,
            IsManual = zone.FullFrameOpticalFlow,
            Sensitivity = zone.Sensitivity,
            BackgroundThreshold = (_tracker.Config as SearchFlowSettings)?.BackgroundThreshold ?? AlertTracker.DefaultBackgroundThreshold
        };
        if (!config.IsSettingsChanged(_tracker.Config) || config.DesirableSize != _tracker.Config.DesirableSize)
            _tracker.Config = config;
        _clusterSizeChanged?.Invoke(zone.ClusterSize);
    }

    public void ApplyFlowSettings(PeopleCountingFlowSettings flowSettings)
    {
        _tracker.Config = flowSettings.ToFlowParameters(_tracker.Config);
    }

    public void Dispose()
    {
        _tracker.Dispose();
    }
}
