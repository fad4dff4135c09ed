/*
 * Runs the enabled tamper detectors on each frame and turns their combined result into host
 * events. Initialize reads the channel settings and fills _detectors once. Process waits out a
 * startup delay, flattens the motion map into a mask, ORs every detector's TamperingType and
 * passes the result to RaiseEvents. RaiseEvents keeps the last alerted types and the times of the
 * last alert and the last on-screen message, and these decide whether an on-screen, alert or
 * no-alert event is sent.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Plugins = Localization.Strings.Plugins;
using System;
using System.Runtime.InteropServices;
using Tampering.Common;

[Guid("37ea4b56-949b-4ab7-b8a7-80eb116bf56d")]
[PluginGUILocalizedName("Plugins.Tampering.TamperingPluginName")]
public class TamperingAnalyst : VideoAnalyst
{
    /// <summary>
    /// Five slots, although only four kinds in Initialize create a detector; empty slots stay null
    /// and Process skips them.
    /// </summary>
    private const int DetectorCount = 5;

    private const double AlertRepeatIntervalMs = 120000;

    private const double NoAlertIntervalMs = 10000;

    private const double StartupDelayMs = 15000;

    private readonly TamperDetectorBase[] _detectors =
        new TamperDetectorBase[DetectorCount];

    private int _motionMaskSize = -1;

    private bool[] _motionMask;

    private TamperingType _enabledTypes;

    /// <summary>
    /// Union of the types alerted since the current repeat window began; a type outside this set
    /// triggers a fresh alert.
    /// </summary>
    private TamperingType _lastAlertTypes;

    private DateTime _lastAlertTime;

    private DateTime _lastOnScreenTime;

    /// <summary>
    /// Compared in UTC by IsStartupDelay, while the alert timestamps use local time; each timestamp
    /// is compared only against its own clock.
    /// </summary>
    private DateTime _startTime;

    public override void Initialize(Guid id, IPluginAnalystToolSet toolSet,
        PluginEnvironment environment)
    {
        TamperingSettings tamperingSettings = (TamperingSettings) environment.pluginSettings.channelSpecificSettings;


        // The kinds chosen in the channel settings; with none stored, every kind is looked for.
        _enabledTypes = tamperingSettings != null ? tamperingSettings.Enum :
            TamperingType.Defocusing |
            TamperingType.Lightening |
            TamperingType.CameraCovered |
            TamperingType.CameraMoving |
            TamperingType.ShutoffLight;

        // i is the next free slot, so detectors are packed from slot 0 in the order below;
        // ShutoffLight creates no detector here.
        int i = 0;
        if (HasAnyFlag(TamperingType.Defocusing, _enabledTypes))
        {
            _detectors[i] = new BlockGradientDetector();
            ++i;
        }

        if (HasAnyFlag(TamperingType.Lightening, _enabledTypes))
        {
            _detectors[i] = new BrightnessDetector();
            ++i;
        }

        if (HasAnyFlag(TamperingType.CameraCovered, _enabledTypes))
        {
            _detectors[i] = new CoveredCameraDetector();
            ++i;
        }

        if (HasAnyFlag(TamperingType.CameraMoving, _enabledTypes))
        {
            _detectors[i] = new FrameHistoryDetector();
            ++i;
        }

        _lastAlertTypes = TamperingType.None;
        _lastAlertTime = DateTime.Now;
        _lastOnScreenTime = DateTime.Now;
        _startTime = DateTime.UtcNow;
    }

    public override void Process(ImageData frame, MotionMap motionMap,
        BackgroundImage background)
    {
        try
        {
            DateTime time = DateTime.UtcNow;
            // Frames without motion data or a background, and frames arriving within 15 s of
            // Initialize, are dropped and raise no events.
            if (motionMap == null || motionMap.motionObjectMap == null || background == null ||
                IsStartupDelay(time))
            {
                return;
            }

            UpdateMotionMask(motionMap);

            TamperingType result = TamperingType.None;
            // Results are ORed, so several detectors firing on one frame give a single combined
            // value, such as Defocusing | CameraCovered.
            foreach (TamperDetectorBase detector in _detectors)
            {
                if (detector != null)
                {
                    TamperingType detectorResult =
                        detector.Detect(frame, background, _motionMask);
                    result |= detectorResult;
                }
            }

            RaiseEvents(result);
        }
        catch (Exception ex)
        {
            // Any failure is logged and that frame is dropped, so later frames are still
            // processed.
            TamperingPlugin.Logger.LogException(ex,
                "Ошибка при попытке обработать кадр");
        }
    }

    public bool IsThreadSafe() => true;

    /// <summary>
    /// The detectors compare each frame with the channel's background.
    /// </summary>
    public override bool NeedBackground => true;

    private bool IsStartupDelay(DateTime now)
    {
        return (now - _startTime).TotalMilliseconds < StartupDelayMs;
    }

    /// <summary>
    /// Flattens the map row by row into _motionMask at index row * Width + column; a 40 by 30 map
    /// fills 1200 entries. The array only grows, so after a smaller map the entries past its size
    /// keep their earlier values.
    /// </summary>
    private void UpdateMotionMask(MotionMap motionMap)
    {
        int size = motionMap.Height * motionMap.Width;
        if (size > _motionMaskSize)
        {
            _motionMaskSize = size;
            _motionMask = new bool[_motionMaskSize];
        }

        int i = 0;
        for (int j = 0; j < motionMap.Height; j++)
        {
            for (int k = 0; k < motionMap.Width; k++)
            {
                _motionMask[i] = motionMap.motionObjectMap[j, k] != 0;
                i++;
            }
        }
    }

    private string BuildStatusMessage(TamperingType type)
    {
        System.Text.StringBuilder message = new System.Text.StringBuilder();
        // Only the presence of any flag matters; the message does not name the kinds found.
        if (!HasAnyFlag(type, TamperingType.Any))
        {
            message.Append(Plugins.Tampering.TamperingNotDetectedMessage);
        }
        else
        {
            message.Append(Plugins.Tampering.TamperingDetectedMessage);
        }

        return message.ToString();
    }

    private static bool HasAnyFlag(TamperingType value, TamperingType flags)
    {
        return (value & flags) != 0;
    }

    public override void Dispose()
    {
    }

    public override PluginSettings SetSettings(Guid id, ISettingsHost settingsUI,
        PluginSettings defaultSettings)
    {
        // The stored settings are returned unchanged, with no settings UI shown.
        return defaultSettings;
    }

    public bool IsCompatible() => true;

    private void RaiseEvents(TamperingType types)
    {
        DateTime now = DateTime.Now;
        double sinceAlert = ElapsedMilliseconds(now, _lastAlertTime);
        double sinceOnScreen = ElapsedMilliseconds(now, _lastOnScreenTime);
        bool detected = HasAnyFlag(types, TamperingType.Any);
        // True when types has a bit outside _lastAlertTypes. With Defocusing remembered,
        // Defocusing | Lightening counts as new but Defocusing alone does not; None never counts
        // as new.
        bool hasNewTypes = types != (types & _lastAlertTypes);
        bool changed = types != _lastAlertTypes;
        bool alertExpired = sinceAlert > AlertRepeatIntervalMs;
        bool noAlertDue = sinceOnScreen > NoAlertIntervalMs;
        // Every frame with a detection sends an on-screen event and restarts the 10 s timer that
        // gates the no-alert event.
        if (detected)
        {
            _lastOnScreenTime = DateTime.Now;
            TamperingOnScreenEvent tamperingOnScreenEvent =
                new TamperingOnScreenEvent(BuildStatusMessage(types));
            GenerateEvent(tamperingOnScreenEvent, false);
        }

        // Alerts on newly seen kinds, or on already-known kinds once more than 120 s have passed
        // since the last alert; the current types are ORed into the remembered set.
        if (hasNewTypes || (detected && !hasNewTypes && alertExpired))
        {
            _lastAlertTypes |= types;
            _lastAlertTime = DateTime.Now;
            TamperingAlertEvent tamperingAlertEvent =
                new TamperingAlertEvent(Plugins.Tampering.TamperingDetectedMessage, types);
            GenerateEvent(tamperingAlertEvent, true);
        }

        // The no-alert message is sent only when nothing is found, the result differs from the
        // remembered set, and more than 10 s have passed since the last on-screen event. A
        // detection at 0 s followed by a clear frame at 12 s qualifies.
        if (!detected && changed && noAlertDue)
        {
            TamperingNoAlertEvent tamperingNoAlertEvent =
                new TamperingNoAlertEvent(BuildStatusMessage(types));
            GenerateEvent(tamperingNoAlertEvent, false);
        }

        // sinceAlert was measured before the alert above, so once 120 s have passed, the
        // remembered set is replaced by exactly the current types (None when nothing is found) and
        // the window restarts.
        if (alertExpired)
        {
            _lastAlertTypes = types;
            _lastAlertTime = DateTime.Now;
        }
    }

    private double ElapsedMilliseconds(DateTime end, DateTime start)
    {
        return (end - start).TotalMilliseconds;
    }
}
