/*
 * Drives a native detection engine through a handle and builds recognition results on top of it.
 * InitializeNative first tears down any earlier state with Release, then creates the engine, a
 * ChannelTracker that raises events and counts, and a Recognizer filter over the engine handle.
 * For each detection pass, ProcessDetection clears the motion-object map and hands the detection
 * to the filter. The filter's completion handler keeps the latest result and records which blob
 * belongs to which motion object. OnFrameProcessed passes that kept result to the ChannelTracker
 * and re-raises it. OnObjectRemoved uses the map to report the final result for a blob.
 */
using System;
using System.Collections;
using System.IO;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Action_;
using Gardalor.RealTimeFrameProviding;

public class NativeTracker : NativeTrackerBase
{
    /// <summary>
    /// Caches the File.Exists check on the relative path "AllTracks" at first access, so later
    /// creation or deletion of that file is not seen by this process.
    /// </summary>
    private static bool? __writeToFiles;
    public static bool TestFilesExists
    {
        get
        {
            if (!__writeToFiles.HasValue)
            {
                __writeToFiles = File.Exists("AllTracks");
            }
            return __writeToFiles.Value;
        }
    }

    private IntPtr _nativePtrMD = IntPtr.Zero;

    private ChannelTracker _recognizer;
    private Recognizer _resultFilter;
    /// <summary>
    /// Maps a motion object index (boxed int) to the unique blob id of the first group seen for it;
    /// it is cleared at every ProcessDetection call.
    /// </summary>
    private readonly Hashtable _motObjId2BlobUniqueId;

    ChannelSettings _channelSettings;
    private readonly Guid _channelID;

    public const int DefaultSampleCount = 5;
    private DateTime _lastUpdateChSettings;
    private GenerateEventDelegate _generateEvent;
    private readonly object _additionalOptions;
    // Тип трекера
    private readonly TrackerType _trackerType;

    private RecogResult _prevResult;

    public event RecognizerResultHandler RecognitionComplete;
    public event ChannelTracker.CountChangedHandler CountChanged;

    public NativeTracker(GenerateEventDelegate generate, ChannelSettings settings, Guid channelID, object additionalOptions, TrackerType type)
    {
        IsShadowDetecting = true;
        FullAnalyzeFPS = 30;

        _trackerType = type;

        _motObjId2BlobUniqueId = new Hashtable();

        // The field starts null, so this is the same as assigning generate; OnGenerateEvent
        // forwards ChannelTracker events through it.
        _generateEvent += generate;
        _channelSettings = settings;

        _channelID = channelID;
        _additionalOptions = additionalOptions;
    }

    /// <summary>
    /// Only the filter receives the new settings at once; the ChannelTracker picks them up later
    /// through the periodic UpdateSettings call in RecognizerRecognitionComplete.
    /// </summary>
    public void SetSettings(ChannelSettings settings)
    {
        _channelSettings = settings;
        if (_resultFilter != null)
            _resultFilter.SetSettings(settings);
    }

    protected override void OnStarted()
    {
        native_Tracker.StartNonCachingMode();
    }

    protected override void ReleaseNativeHandle()
    {
        if (_nativePtrMD != IntPtr.Zero)
        {
            NativeTrackerApi.DestroyEngine(ref _nativePtrMD);
        }
    }

    protected override void InitializeNative()
    {
        try
        {
            //Остановить если работает
            Release();

            // Release ran just above, so a second initialization frees the earlier engine and
            // unhooks the earlier handlers. If CreateEngine then fails, the ApplicationException
            // leaves this instance with no recognizer and no filter.
            ChannelErrors error;
            ChannelOptions options = new ChannelOptions();
            error = NativeTrackerApi.CreateEngine(ref _nativePtrMD, ref options);
            if (error != ChannelErrors.CE_SUCCESS)
            {
                throw new ApplicationException();
            }

            // Создаём сервис распознавания
            _recognizer = new ChannelTracker(_channelSettings, _channelID, _additionalOptions);
            _recognizer.GenerateEvent += new GenerateEventDelegate(OnGenerateEvent);
            _recognizer.CountChanged += OnCountChanged;
            // MinValue makes the very first recognition result push the current settings to the
            // new ChannelTracker.
            _lastUpdateChSettings = DateTime.MinValue;

            //Создадим фильтр результатов распознавания
            _resultFilter = new Recognizer(_channelSettings,
                                                _nativePtrMD,
                                            _trackerType);
            _resultFilter.RecognitionComplete +=
                RecognizerRecognitionComplete;
        }
        catch
        {
            // Rethrows the exception unchanged, so an initialization failure reaches the caller
            // with its original stack trace.
            throw;
        }
    }

    protected override void ProcessDetection(ref DetectionInfo detectionInfo)
    {
        _motObjId2BlobUniqueId.Clear();
        if (_resultFilter != null)
            _resultFilter.ProcessImage(null, ref detectionInfo);
    }

    protected override void OnObjectRemoved(MotionObject motionObj, int frameID)
    {
        // An entry must exist under frameID. On a missing key the Hashtable returns null, and
        // unboxing null to long throws.
        long blobUniqueId = (long)_motObjId2BlobUniqueId[frameID];
        _recognizer.ProcessMotionObjFinalResult(blobUniqueId, motionObj.id);
        _motObjId2BlobUniqueId.Remove(frameID);
    }

    protected override void CheckDetectorResult(ref MDResultInfo result)
    {
        // Only MDE_FUNCTION_OBSOLETE throws; every other error code returns normally.
        MDErrorCode err = NativeTrackerApi.CheckResult(ref _nativePtrMD, ref result);
        if (err == MDErrorCode.MDE_FUNCTION_OBSOLETE)
        {
            throw new ApplicationException();
        }
    }

    protected override bool GetZoneDetection(ref MDZoneDetectionInfo zoneDetection)
    {
        MDErrorCode err = NativeTrackerApi.GetZoneDetection(ref _nativePtrMD, ref zoneDetection);
        // True only for SUCCESS; any other code is reported as a plain false with no detail.
        return err == MDErrorCode.SUCCESS;
    }

    protected override bool GetObjectInfo(ref MDObjectInfo objectInfo)
    {
        MDErrorCode err = NativeTrackerApi.GetObjectInfo(ref _nativePtrMD, ref objectInfo);
        return err == MDErrorCode.SUCCESS;
    }

    protected override void ReleaseZone(ref MDZoneInfo zone)
    {
        if (_nativePtrMD != IntPtr.Zero)
            NativeTrackerApi.ReleaseZone(ref _nativePtrMD, ref zone);
    }

    protected override void FreeDetector()
    {
        if (_nativePtrMD != IntPtr.Zero)
            NativeTrackerApi.FreeDetector(ref _nativePtrMD);
    }

    private void OnGenerateEvent(RawEvent externalEvent, bool generateAlarm)
    {
        var handle = _generateEvent;
        if (handle != null)
        {
            handle(externalEvent, generateAlarm);
        }
    }

    private void OnCountChanged(int channelId, int blobsCount)
    {
        if (CountChanged != null)
            CountChanged(channelId, blobsCount);
    }

    private void RecognizerRecognitionComplete(RecogResult res)
    {
        // A null result clears the kept result, so the next OnFrameProcessed skips ChannelTracker
        // processing but still raises RecognitionComplete with null.
        if (res == null)
        {
            _prevResult = null;
            return;
        }

        // The result time is a Windows file time, and the settings refresh interval below is
        // measured on this clock, not on wall time.
        DateTime d = DateTime.FromFileTime(res.Time);

        // Example: after an update at 12:00 of result time, a result at 12:04 changes nothing,
        // while one at 12:05:01 pushes settings again and moves the mark.
        if (d > _lastUpdateChSettings + SettingsUpdateInterval)
        {
            _recognizer.UpdateSettings(_channelSettings);
            _lastUpdateChSettings = d;
        }

        if (res.Groups != null)
        {
            //может быть 2 и более однородных блобов из одного мотион обджекта (то можно отбросить их дубликаты?)
            foreach (GroupDescriptionEx g in res.Groups)
            {
                // Indexes of zero or below are not recorded. For an index already present, the
                // first blob id is kept and later groups for it are dropped.
                if (g.Group.motionObjectIndex > 0)
                {
                    if (!_motObjId2BlobUniqueId.ContainsKey(g.Group.motionObjectIndex))
                    {
                        _motObjId2BlobUniqueId.Add(g.Group.motionObjectIndex, g.Group.uniqueBlobID);
                    }
                }
            }
        }

        _prevResult = res;
    }

    protected override void OnFrameProcessed()
    {
        // The local copy means one result is used for both the ChannelTracker call and the event,
        // even if a handler replaces _prevResult meanwhile.
        RecogResult res = _prevResult;
        if (res != null && _recognizer != null)
            _recognizer.Process(res);
        if (RecognitionComplete != null)
            RecognitionComplete(res);
    }

    /// <summary>
    /// Both arrays are pinned so the native call gets stable pointers. Taking element 0 requires
    /// each array to be non-null and non-empty, otherwise an exception is thrown before the native
    /// call.
    /// </summary>
    public override unsafe void ProcessImageData(byte[] bytes, int[] background)
    {
        fixed (byte* pBytes = &bytes[0])
        {
            fixed (int* pBackground = &background[0])
            {
                NativeTrackerApi.ProcessImage(ref _nativePtrMD, pBytes, pBackground);
            }
        }
    }

    public void Release()
    {
        if (_nativePtrMD != IntPtr.Zero)
        {
            NativeTrackerApi.DestroyEngine(ref _nativePtrMD);
        }

        if (_resultFilter != null)
        {
            _resultFilter.RecognitionComplete -=
                RecognizerRecognitionComplete;
            _resultFilter = null;
        }

        if (_recognizer != null)
        {
            // Removing a new delegate instance works because delegates with the same target and
            // method compare equal.
            _recognizer.GenerateEvent -= new GenerateEventDelegate(OnGenerateEvent);
            _recognizer.CountChanged -= OnCountChanged;
            // The ChannelTracker is released and set to null, so later calls such as
            // OnObjectRemoved need InitializeNative to run again.
            _recognizer.Release();
            _recognizer = null;
        }
    }

    /// <summary>
    /// Only GetChannelSettings is answered, with the current settings object; every other command
    /// and any non-Command argument give null.
    /// </summary>
    public object ProcessCommand(object command)
    {
        object result = null;

        Command cmd = command as Command;

        if (cmd != null)
        {
            switch (cmd.Type)
            {
                case CommandType.GetChannelSettings:
                    return _channelSettings;
            }
        }

        return result;
    }

    protected override void OnSettingsChanged(bool b)
    {
    }

    /// <summary>
    /// Minimum gap, in result time, between pushes of channel settings to the ChannelTracker.
    /// </summary>
    private static readonly TimeSpan SettingsUpdateInterval = TimeSpan.FromMinutes(5);
}
