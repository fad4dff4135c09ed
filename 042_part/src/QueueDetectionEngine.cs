/*
 * Runs person detection over a set of zones, one zone at a time, in a single background loop, and
 * raises FrameProcessed with each result. AddZone registers a zone with no frame yet and starts
 * the loop when it is stopped. ReplaceZone supplies the latest frame, and the loop takes that
 * frame and sets the slot back to null, so each frame is detected at most once. RemoveZone stops
 * the loop once the last zone is gone. A one-minute timer logs the detection rate, worked out from
 * a moving average of how long each pass takes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QueueCounter.Common;
using CommonTools.Structures;
using Timer = System.Timers.Timer;

internal sealed class QueueDetectionEngine
{
    #region Constants

    internal const string Code = "KZ";

    #endregion

    #region Fields

    private readonly ConcurrentDictionary<Guid, ChannelFrame> _zones;
    private readonly string _imagesPath;

    private readonly QueueCounter2
        _detector; // Person detector instance (Tensor Flow)

    private readonly bool
        _noDelay; // Flag determining whether detection is performed as fast as possible or with delay

    private readonly float _scoreThreshold; // Score filter

    // Detection queue:
    private readonly CircularConcurrentQueue<Guid> _detectionQueue;

    // Detection control:
    private volatile bool _isRunning;
    private bool _isInitialized;
    private CancellationTokenSource _cancellationTokenSource;

    // Estimated average duration of single detection iteration in ms
    private long _estimatedDetectionDuration;

    // FPS logging:
    private readonly Timer _fpsTimer;

    public bool IsInitialized => _isInitialized;

    #endregion

    #region Constructors

    /// <summary>
    /// The constructor is private; the only instance comes from the Lazy singleton. If the detector
    /// is not ready it returns early, so the FPS timer is never created and IsInitialized stays
    /// false. Start uses that timer, so IsInitialized must be true before any zone is added.
    /// </summary>
    private QueueDetectionEngine()
    {
        try
        {
            _detectionQueue = new CircularConcurrentQueue<Guid>();
            _zones = new ConcurrentDictionary<Guid, ChannelFrame>();

            // Load person detection settings:
            var settings = new DetectionSettings();
            var model = settings.LoadModel();

            _scoreThreshold = settings.LoadScoreThreshold();

            _detector = new QueueCounter2(model);

            if (!_detector.IsReady)
            {
                _isInitialized = false;
                return;
            }

            _isRunning = false;
            _noDelay = _detector.HasGpuDevice;

            // Load file path for storing detected people images (for generating off-line samples)
            var debugConfig = DetectionLogger.ReadDebugConfig();
            _imagesPath = debugConfig.Item2;

            _estimatedDetectionDuration = 0;

            // FPS logging:
            _fpsTimer = new Timer(60000) { AutoReset = true };
            _fpsTimer.Elapsed += OnFpsTimerElapsed;

            _isInitialized = true;
            LogProvider.GetLogger()?.LogInfo("Queue detection engine created");
        }
        catch (Exception)
        {
            LogProvider.GetLogger()?.LogInfo("PeopleDetectionEngine initialize error");
            _isInitialized = false;
        }
    }

    #endregion

    #region Destructors

    /// <summary>
    /// The finalizer disposes the timer and the detector. Its exceptions are caught and logged,
    /// because an exception thrown from a finalizer would end the process.
    /// </summary>
    ~QueueDetectionEngine()
    {
        try
        {
            _fpsTimer?.Dispose();

            _detector?.Dispose();
        }
        catch (Exception exc)
        {
            LogProvider.GetLogger()
                ?.LogException(exc, "PeopleDetectionEngine destructor error");
        }
    }

    #endregion

    #region Events

    public event Action<FrameResult> FrameProcessed;

    #endregion

    #region Properties

    public static QueueDetectionEngine Instance
    {
        get { return _instance.Value; }
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Lazy in its default mode builds the engine once, even when threads race on the first call to
    /// Instance.
    /// </summary>
    private static readonly Lazy<QueueDetectionEngine> _instance =
        new Lazy<QueueDetectionEngine>(() => new QueueDetectionEngine());

    /// <summary>
    /// A new zone is stored with a null frame, so the loop skips it until ReplaceZone gives it a
    /// frame. A duplicate id fails TryAdd, is logged and is not queued a second time. Start still
    /// runs whether or not the add succeeds.
    /// </summary>
    public void AddZone(Guid zoneId)
    {
        if (!_isRunning)
        {
            // Start the detection engine
            Start();
        }

        bool added = false;
        if (_zones != null)
            added = _zones.TryAdd(zoneId, null);

        if (added)
        {
            LogProvider.GetLogger()
                ?.LogInfo(string.Format("Zone added with id {0}", zoneId));

            _detectionQueue.Enqueue(zoneId);
        }
        else
        {
            LogProvider.GetLogger()
                ?.LogInfo(string.Format("Zone with id {0} cannot be added", zoneId));
        }
    }

    /// <summary>
    /// The id is dropped from both the map and the detection queue whether or not it was present,
    /// and the engine stops when no zones remain.
    /// </summary>
    public void RemoveZone(Guid zoneId)
    {
        bool removed = _zones.TryRemove(zoneId, out var removedZone);
        _detectionQueue.RemoveItem(zoneId);

        LogProvider.GetLogger()?.LogInfo(removed
            ? string.Format("Zone removed with id {0}", zoneId)
            : string.Format("Zone with id {0} cannot be removed", zoneId));

        if (_zones.Count == 0)
        {
            // Stop the detection engine
            Stop();
        }
    }

    public void ReplaceZone(ChannelFrame zone)
    {
        // Overwrites the frame for the next pass of a zone that AddZone added; a frame that comes
        // after RemoveZone does not add the zone back.
        if (_zones.TryGetValue(zone.ZoneId, out var current))
            _zones.TryUpdate(zone.ZoneId, zone, current);
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Detection runs on the thread pool. Without a GPU the method then waits as long as the
    /// detection took, but never longer than SampleInterval. For example, a 300 ms detection with a
    /// longer SampleInterval adds a 300 ms wait, which roughly halves the rate. Boxes are mapped
    /// back to frame coordinates before they are logged or returned.
    /// </summary>
    private async Task<IReadOnlyList<Detection>> DetectAsync(ChannelFrame zone,
        CancellationToken ct)
    {
        // Tensor flow detection:
        IReadOnlyList<Detection> detections;
        var sw = new Stopwatch();
        sw.Start();

        detections =
            await Task.Run(() => _detector.Detect(zone, _scoreThreshold), ct);

        sw.Stop();

        if (!_noDelay)
        {
            // Wait for delay, if needed.
            var ms = sw.Elapsed > DetectorConstants.SampleInterval
                ? DetectorConstants.SampleInterval
                : sw.Elapsed;
            await Task.Delay(ms, ct);
        }

        List<Detection> mappedDetections = detections.Select(detection => DetectionPostProcessor.MapBoxToFrame(detection, zone))
                               .ToList();

        // Save images to disk for off-line sample generation
        try
        {
            // Images are written only when the debug config gives a path. A failure to write is
            // logged and does not stop the detection result.
            if (!string.IsNullOrEmpty(_imagesPath))
                DetectionLogger.LogDetections(zone, mappedDetections, sw.Elapsed,
                    _imagesPath);
        }
        catch (Exception exc)
        {
            LogProvider.GetLogger()?.LogException(exc, "Failed to extract Q images");
        }

        return mappedDetections;
    }

    /// <summary>
    /// Each start creates a new token source, and RunDetectionLoop reads its token. The loop task
    /// is not awaited, so its failures are handled inside DetectLoopAsync.
    /// </summary>
    private void Start()
    {
        _isRunning = true;
        _cancellationTokenSource = new CancellationTokenSource();

        _fpsTimer.Start();

        Task.Run(RunDetectionLoop);

        LogProvider.GetLogger()?.LogInfo("Queue detection engine started");
    }

    /// <summary>
    /// The guard makes a second call do nothing. Resetting the estimate to zero lets the next run
    /// seed it again from its first pass.
    /// </summary>
    private void Stop()
    {
        if (!_isRunning) return;

        _isRunning = false;
        _cancellationTokenSource.Cancel();

        _fpsTimer.Stop();
        _estimatedDetectionDuration = 0;

        LogProvider.GetLogger()?.LogInfo("Queue detection engine stopped");
    }

    private async Task DetectLoopAsync(CancellationToken ct)
    {
        try
        {
            // Passed as out so the queue can write the next id into it.
            var zoneId = Guid.Empty;
            while (!ct.IsCancellationRequested)
            {
                // When the queue yields no id, the loop sleeps 100 ms before it polls again.
                if (!_detectionQueue.TryGetNextItem(out zoneId))
                {
                    await Task.Delay(100, ct);
                    continue;
                }

                // Get counter zone
                if (!_zones.TryGetValue(zoneId, out var zone))
                    continue;
                // The slot is cleared to null once its frame is taken. TryUpdate succeeds only if
                // the slot still holds the frame that was read, so a frame written by ReplaceZone
                // in the meantime is kept for the next pass.
                _zones.TryUpdate(zoneId, null, zone);
                // A null slot means no new frame has arrived since the last pass, so the loop
                // waits instead of detecting on the same frame again.
                if (zone == null)
                {
                    await Task.Delay(100, ct);
                    continue;
                }

                var sw = new Stopwatch();
                sw.Start();

                // Detect people in the zone
                var detections = await DetectAsync(zone, ct);

                sw.Stop();
                UpdateEstimatedDuration(sw.ElapsedMilliseconds);

                // Process the result of people detection
                var frameResult = new
                    FrameResult(zoneId, detections,
                        zone.Frame.Timestamp);
                FrameProcessed?.Invoke(frameResult);
            }
        }
        catch (TaskCanceledException)
        {
            // ignore
        }
        catch (Exception exc)
        {
            LogProvider.GetLogger()?.LogException(exc, "Exception in queue counter detection engine");
            if (!ct.IsCancellationRequested)
                Stop();
        }
    }

    private Task RunDetectionLoop() => DetectLoopAsync(_cancellationTokenSource.Token);

    /// <summary>
    /// Zero means "not yet measured", so the first sample sets the estimate directly. Later samples
    /// blend in at 10 percent: an estimate of 200 and a sample of 300 give 200*0.9 + 300*0.1 = 210.
    /// </summary>
    private void UpdateEstimatedDuration(long duration)
    {
        if (_estimatedDetectionDuration == 0)
        {
            // Initialize Estimated detection duration
            _estimatedDetectionDuration = duration;
        }
        else
        {
            // Recalculate Estimated detection duration (with prefer to new value)
            _estimatedDetectionDuration = (long)(_estimatedDetectionDuration * 0.9 + duration * 0.1);
        }
    }

    private void OnFpsTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // This is double division, so a zero estimate yields an infinite rate instead of throwing.
        // An estimate of 250 ms logs 4.00.
        double detectionFps = 1000.0 / _estimatedDetectionDuration;
        int zoneCount = _zones.Count;
        LogProvider.GetLogger()
            .LogInfo(string.Format("QueueCounter: detectionFPS={0:F2}; zoneCount={1}", detectionFps, zoneCount));
    }

    #endregion
}
