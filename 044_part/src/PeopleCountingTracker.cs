/*
 * Turns per-frame people counts from an alert tracker into events, running totals and archive
 * statistics for one channel. ProcessImage feeds each frame through the AlertTracker and hands its
 * in/out counts to HandleCounts, then to an optional count sink. In channel-setup mode the counts
 * only raise CountChanged. Otherwise they are added to totals that are seeded once from the
 * archive. Those totals are pushed to the shared statistics queue, and an interval event covering
 * the time since the last one is emitted every SaveInterval. Everything else reaches listeners
 * through GenerateEvent, while alert subscriptions go straight to the inner tracker.
 */
using System;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Analysis;
using Gardalor.Analysis.BasicClasses;
using Gardalor.Analysis.TrackerNS;
using Analysis;
using Analysis.Bricks.TrackerPluginNS;
using Alrelin.IntDet;

/// <summary>
/// Общая логика для записи-сохранения данных в очередь и отправки статистики
/// </summary>
public class PeopleCountingTracker : IDisposable
{
    #region Declarations
    private long _totalIn;
    private long _totalOut;
    /// <summary>
    /// Set before the archive is read, so the read is attempted at most once, even when the channel
    /// has no archive settings.
    /// </summary>
    private bool _totalsInitialized;
    /// <summary>
    /// Wall-clock start of the current save interval: it is set at construction and moved at each
    /// emitted interval event, independent of frame timestamps.
    /// </summary>
    private DateTime _eventTime;
    private readonly CountingDataProcessor _dataProcessor;
    private readonly AlertTracker _alertTracker;
    private readonly Guid _alertId;
    private readonly ChannelSettings _settings;
    private ICountSink _countSink;
    private AlertSettings _alert;
    private readonly bool _initForChannelSetup;
    private readonly AnalystIdentity _identity;

    public event GenerateEventDelegate GenerateEvent;

    public event AlertEventDelegate AlertRaised
    {
        // Handlers are stored on the inner tracker, so AlertTracker raises them itself.
        add { _alertTracker.AlertRaised += value; }
        remove { _alertTracker.AlertRaised -= value; }
    }

    public event CountChangedDelegate CountChanged;

    public FlowParameters Config
    {
        get { return _alertTracker.Config; }
        set { _alertTracker.Config = value;  }
    }
    #endregion

    public PeopleCountingTracker(ChannelSettings settings, CountingDataProcessor pcData, bool initForChannelSetup)
    {
        // Only the first configured alert is used, so the settings are assumed to hold at least
        // one alert.
        _alert = settings.Alerts[0];
        _settings = settings;
        _alertTracker = new AlertTracker(_alert);
        _dataProcessor = pcData;
        _eventTime = DateTime.UtcNow;
        _totalsInitialized = false;
        _totalIn = _totalOut = 0;
        // The channel id also serves as the alert id of interval events and of sink notifications.
        _alertId = pcData.GetChannelId();
        _initForChannelSetup = initForChannelSetup;
        _identity = new AnalystIdentity("PC ANALYST", "PeopleCountingDeep", _alertId);
    }


    /// <summary> Обработка события наличия подходящего кадра для расчетов У_У </summary>
    /// <param name="image">Изображение с камеры<see cref="ImageData"/></param>
    /// <param name="background"> Ссылка для расчета BackgroundImage</param>
    public void ProcessImage(ImageData image, BackgroundImage background)
    {
        var time = image.Timestamp;

        _identity.Update(time);

        // These are counts for this frame only, which HandleCounts adds to the running totals.
        var counts = _alertTracker.ProcessImage(image, background, time);

        HandleCounts(counts.InCount, counts.OutCount);

        if (_countSink != null)
            _countSink.NotifyCounts(counts.InCount, counts.OutCount, _alertId, image.Timestamp);
    }

    private void HandleCounts(long pointsIn, long pointsOut)
    {
        if (_initForChannelSetup)
        {
            // Setup mode only reports the frame's counts, narrowed to int, and skips events,
            // totals and archive writes.
            CountChanged?.Invoke((int)pointsIn, (int)pointsOut);
            return;
        }

        // A frame with no crossings produces no real-time event but still emits the
        // frame-processed pair below.
        if (pointsIn != 0 || pointsOut != 0)
        {
            var realTimeEvent = new PeopleCountingEventRealTimeEvent();

            _totalIn += pointsIn;
            realTimeEvent.InCount = 0;
            if (pointsIn != 0) realTimeEvent.InCount = pointsIn;

            _totalOut += pointsOut;
            realTimeEvent.OutCount = pointsOut;

            GenerateEvent?.Invoke(realTimeEvent, false);
        }

        // Each frame ends with a processed marker raised as true and then as false, back to back
        // in that order.
        var frameProcessed = new NewFrameProcessedEvent(true);
        GenerateEvent?.Invoke(frameProcessed, false);

        var frameCleared = new NewFrameProcessedEvent(false);
        GenerateEvent?.Invoke(frameCleared, false);

        // On its first call this replaces the totals just accumulated with the archived ones;
        // later calls return at once.
        EnsureTotalsLoaded();

        // Without a processor or channel settings, nothing is sent to statistics and no interval
        // event is saved.
        if (_dataProcessor == null ||
           _dataProcessor.GetChannelSettings() == null)
            return;

        // The statistics node carries cumulative totals, not this frame's counts.
        ArchiveHost.Statistics.Update(new CounterNode
        {
            Channel = _dataProcessor.GetChannelId(),
            In = _totalIn,
            Out = _totalOut
        });

        ArchiveHost.Statistics.SendQueue(false);

        SaveIntervalEvent();
    }

    private void SaveIntervalEvent()
    {
        var now = DateTime.UtcNow;

        // HandleCounts has already loaded the totals, so this gate always applies here: if
        // SaveInterval were 60 s, a frame 59 s after the last event emits nothing, and one at 61 s
        // emits an event covering those 61 s.
        if (_totalsInitialized && now < _eventTime + TrackerConstants.SaveInterval)
            return;

        EnsureTotalsLoaded();

        var pcEvent = new PeopleCountingEvent()
        {
            AlertID = _alertId,
            FirstTime = _eventTime,
            EndTime = now,
            InCount = _totalIn,
            OutCount = _totalOut
        };

        GenerateEvent?.Invoke(pcEvent, false);

        // The next interval starts where this one ended, so consecutive events neither overlap nor
        // leave gaps.
        _eventTime = now;
    }

    private void EnsureTotalsLoaded()
    {
        if (_totalsInitialized)
            return;

        _totalsInitialized = true;

        if (_dataProcessor == null ||
            _dataProcessor.GetChannelSettings() == null)
        {
            if (!_initForChannelSetup)
                Logger.LogInfo("People Counter: параметры записи событий в архив не проинициализированы");

            return;
        }

        var reader = new ArchiveReader(_dataProcessor);

        _totalIn = reader.GetTotalIn();
        _totalOut = reader.GetTotalOut();
    }

    public void Dispose()
    {
        // Per-frame sends pass false; disposing makes one last call with true.
        ArchiveHost.Statistics.SendQueue(true);
    }

    public object GetSettingsForCommand(object t)
    {
        // Anything that is not a Command yields null, as does any command type other than
        // GetChannelSettings.
        if (!(t is Command command))
            return null;

        switch (command.Type)
        {
            case CommandType.GetChannelSettings:
                return _settings;
            default:
                return null;
        }
    }

    public void SetCountSink(ICountSink sink)
    {
        _countSink = sink;
    }

    public bool IsEnabledForMethod()
    {
        // Reports enabled for every counting method except Edge.
        return _alert.PCMethod != PeopleCountingMethod.Edge;
    }

    public bool HasNoSubscribers()
    {
        // Only GenerateEvent handlers count here; CountChanged and AlertRaised subscribers are not
        // considered.
        return GenerateEvent == null;
    }
}
