/*
 * Base video analyst that owns one NativeTracker per channel, keeps its own cloned channel and
 * general settings, and throttles incoming frames. Initialize drops any existing tracker, stores
 * the tool set, clones the settings and calls InitializeTracker. InitializeTracker builds the
 * timestamp statistics and the frame limiter that Process depends on, then creates the tracker if
 * needed. Each frame in Process is timed and throttled, then goes to the PrepareFrame and
 * ProcessFrameWithFps hooks. Recognition and count events from the tracker are re-raised through
 * this class's own events. Subclasses choose the tracker type and options and fill in the hooks.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using System;
using System.Collections.Generic;

public abstract class TrackerAnalystBase : VideoAnalyst
{
    // Параметры канала
    protected ChannelSettings _channelSettings;
    // Глобальные настройки модуля
    protected GeneralSettings _generalSettings;
    // Целиком весь трекер
    protected NativeTracker tracker;
    protected Guid channelId;
    /// <summary>
    /// Exposed as EventsSuppressed: while true, OnGenerateEvent drops events and Process skips
    /// PrepareFrame. Initialize sets it back to false.
    /// </summary>
    private bool _is_disposed = false;
    private IPluginAnalystToolSet _pluginAnalystToolSet;
    private FrameRateLimiter _frameRateLimiter;

    public delegate void RecognitionResultHandler(RecogResult res);

    public event RecognitionResultHandler RecognitionComplete;
    public event ObjectCountHandler CountChanged;

    public NativeTracker Tracker
    {
        get
        {
            return tracker;
        }
        set
        {
            tracker = value;
        }
    }
    public bool EventsSuppressed
    {
        get
        {
            return _is_disposed;
        }
        set
        {
            _is_disposed = value;
        }
    }


    private DateTimeFlowStatistics _timestampStatistics;


    protected Guid ChannelId
    {
        get { return channelId; }
    }
    protected virtual object CreateTrackerOptions()
    {
        return null;
    }

    public void InitializeTracker(bool b)
    {
        // Returning here leaves the statistics and the limiter unset, and Process reads both on
        // every frame.
        if (_channelSettings == null) return;

        // Both objects are created again on each call, so the timing history and the frame counter
        // start over. The limiter aims at 10 processed frames per second.
        _timestampStatistics = new DateTimeFlowStatistics(5000, 10, 5000);
        _frameRateLimiter = new FrameRateLimiter(_timestampStatistics, 10);

        OnSettingsApplied(b);

        // A new tracker is built when none exists or a rebuild is asked for; otherwise the
        // existing tracker and its subscriptions stay as they are.
        if (tracker == null || b)
        {
            // Перед тем, как что-то заювзать, надо, чтобы настройки распарсились и корректно считались
            object initObj = CreateTrackerOptions();
            TrackerType trackerType = GetTrackerType();
            tracker = new NativeTracker(GenerateEvent, _channelSettings, channelId, initObj, trackerType);

            tracker.RecognitionComplete += ValneNixerRecognitionComplete;
            tracker.CountChanged += OnCountChanged;
            // The tracker is offered as the motion detector replacement only when the settings
            // need no flow people counter, and only if a handler is attached.
            if (!ChannelSettings.NeedFlowPeopleCounter(_channelSettings))
            {
                ReplaceMotionDetector?.Invoke(tracker);
            }
        }

    }

    protected virtual void OnSettingsApplied(bool b)
    {
    }

    protected virtual bool IsFrameSkipped()
    {
        return false;
    }

    protected virtual void OnStopped()
    {
    }

    /// <summary>
    /// Compared with the average gap between frames in milliseconds, so it works as a period limit:
    /// 100 ms corresponds to 10 fps.
    /// </summary>
    private const double _maxInputFPS = 100;

    public void StopTracker()
    {
        // Останавливаем детектор
        if (tracker != null)
        {
            // The native side is freed before the handlers are removed. OnStopped runs even when
            // no tracker exists.
            tracker.Release();
            tracker.RecognitionComplete -= ValneNixerRecognitionComplete;
            tracker.CountChanged -= OnCountChanged;
            tracker = null;
        }

        OnStopped();
    }

    private void ValneNixerRecognitionComplete(RecogResult res)
    {
        if (RecognitionComplete != null)
            RecognitionComplete(res);
    }


    public override void Initialize(Guid channelID, IPluginAnalystToolSet analystToolSet, PluginEnvironment pluginEnvironment)
    {
        // This guard must pass before anything is reset, because UpdateMaxInputFps below reads the
        // tool set.
        if (analystToolSet == null) throw new ArgumentNullException("pluginAnalystToolSet");

        //Сбрасываем все настройки и трекер остальные признаки до начального состояния
        Dispose();

        _pluginAnalystToolSet = analystToolSet;
        // Calls to Initialize clear the suppression flag, so events flow again after a channel is
        // set up anew.
        _is_disposed = false;

        channelId = channelID;
        UpdateMaxInputFps(channelID);

        try
        {
            // Any failure while cloning settings or building the tracker is logged and not
            // rethrown, which can leave the analyst with no tracker.
            PluginSettings settings = CloneSettings(pluginEnvironment.pluginSettings);

            _channelSettings = (ChannelSettings)settings.channelSpecificSettings;
            _generalSettings = (GeneralSettings)settings.generalSettings;
            InitializeTracker(false);
        }
        catch (Exception e)
        {
            PluginLogger.ExceptionError(e, "Ошибка при инициализации модуля трекера");
        }
    }

    /// <summary>
    /// Starts from 10 and takes the AnalyzeTemp of the matching channel; if several descriptions
    /// share the id, the last one wins. With no config or no channel list, 10 is returned.
    /// </summary>
    private double UpdateMaxInputFps(Guid channelID)
    {
        double ret = 10;
        if (_pluginAnalystToolSet.ConfigReader.ConfigExists)
        {
            IEnumerable<IChannelDescription> channelDescriptions = _pluginAnalystToolSet.ConfigReader.GetChannels();
            if (channelDescriptions != null)
                foreach (IChannelDescription channelDesc in channelDescriptions)
                {
                    if (channelDesc.Id == channelID)
                        ret = channelDesc.AnalyzeTemp;
                }
        }
        return ret;
    }


    public override Gardalor.PluginSettings SetSettings(Guid channelID, ISettingsHost host, Gardalor.PluginSettings oldModuleSettings)
    {
        // CloneSettings fills null sections of the object passed in, so the returned
        // oldModuleSettings may have gained default sections. The tracker is not rebuilt here.
        PluginSettings settings = CloneSettings(oldModuleSettings);

        _channelSettings = (ChannelSettings)settings.channelSpecificSettings;
        _generalSettings = (GeneralSettings)settings.generalSettings;

        return oldModuleSettings;
    }

    public void SetChannelId(Guid channelID)
    {
        channelId = channelID;
    }

    /// <summary>
    /// General settings are answered here; every other command is passed to the tracker, which
    /// answers GetChannelSettings from its own copy.
    /// </summary>
    public override object ProcessCommand(object command)
    {
        Command cmd = command as Command;
        if (cmd == null) return null;

        switch (cmd.Type)
        {
            case CommandType.GetGeneralSettings:
                return _generalSettings;
        }
        if (tracker != null)
            return tracker.ProcessCommand(command);
        return null;
    }

    public override void Process(ImageData imdata,
        Gardalor.Analysis.MotionMap motionMap,
        BackgroundImage bgImage)
    {
        DateTime timestamp = imdata.Timestamp;
        // The timestamp is recorded for every frame, before throttling, so the statistics reflect
        // the full input rate that the limiter divides.
        _timestampStatistics.Add(timestamp);

        // Если работает "ограничитель" оптического потока - обновим его счётчик
        _frameRateLimiter.AdvanceFrame();

        // AdvanceFrame ran first, so the counter moves from -1 to 0 on the first frame and that
        // frame is processed.
        if (!_frameRateLimiter.ShouldProcessFrame())
            return;

        if (!_is_disposed)
            PrepareFrame();


        try // на случай того, что настроек нет (такое возможно)
        {
            // Only the first alert decides whether optical flow runs; no alerts, or a first alert
            // with UseOpticalFlow off, ends the frame here.
            if (_channelSettings.Alerts.Count == 0 || !_channelSettings.Alerts[0].UseOpticalFlow) return;

            double fps = CalcFps();

            ProcessFrameWithFps(imdata, bgImage, fps);
        }
        catch (Exception e)
        {
            FrameLogger.ExceptionError(e, "Ошибка при попытке обработать кадр");
        }

    }

    /// <summary>
    /// Метод для получения FPS входящих кадров, основанный на dateTimeFlowStatistics,
    /// в которых хранится время обработки всех поступивших кадров
    /// </summary>
    private double CalcFps()
    {
        // Avg is read as a period in milliseconds. Example: an average of 40 gives 1000 / 40 = 25
        // fps. An average of zero or below returns 0.
        double average = _timestampStatistics.Avg;
        double fps = 0;
        if (average > 0)
            fps = 1000d / average;

        return fps;
    }
    /// <summary>
    /// Вычислить промежуточные данные для оптического потока
    /// </summary>
    protected virtual void ProcessFrameWithFps(ImageData imdata,
        BackgroundImage bgImage, double fps)
    {
    }

    protected virtual void PrepareFrame()
    {
    }
    /// <summary>
    /// Метод для того, чтобы определить, что у нас низкий FPS
    /// </summary>
    protected bool IsFrameRateLow()
    {
        // Вычисляем средний период прихода кадров
        double average = _timestampStatistics.Avg;
        // Example: an average period of 125 ms, about 8 fps, is above 100 and counts as low.
        return average > _maxInputFPS;
    }

    public override VAPixelFormat PixelFormat
    {
        get { return VAPixelFormat.BGR24; }
    }

    public virtual bool IsMotionMapRequired()
    {
        return true;
    }

    public override bool NeedBackground
    {
        get { return false; }
    }

    /// <summary>
    /// Same teardown as StopTracker, but without the OnStopped hook, and _is_disposed is left
    /// unchanged.
    /// </summary>
    public override void Dispose()
    {
        if (tracker != null)
        {
            tracker.Release();
            tracker.RecognitionComplete -= ValneNixerRecognitionComplete;
            tracker.CountChanged -= OnCountChanged;
            tracker = null;
        }
    }

    internal void OnGenerateEvent(RawEvent externalEvent, bool generateAlarm)
    {
        // Events generated while suppression is on are dropped rather than queued.
        if (_is_disposed)
            return;

        if (GenerateEvent != null)
            GenerateEvent(externalEvent, generateAlarm);
    }

    /// <summary>
    /// Missing sections are first filled in place on the argument so the casts and Clone calls have
    /// objects to work on. A null from Clone falls back to fresh defaults. A section of another
    /// type makes the cast throw InvalidCastException.
    /// </summary>
    protected virtual PluginSettings CloneSettings(PluginSettings pluginServerOldSettings)
    {
        if (pluginServerOldSettings.generalSettings == null)
            pluginServerOldSettings.generalSettings = new GeneralSettings();

        if (pluginServerOldSettings.channelSpecificSettings == null)
            pluginServerOldSettings.channelSpecificSettings = new ChannelSettings();

        PluginSettings enhancedSettings = new PluginSettings
        {
            channelSpecificSettings = ((ChannelSettings)pluginServerOldSettings.channelSpecificSettings).Clone() ?? new ChannelSettings(),
            generalSettings = ((GeneralSettings)pluginServerOldSettings.generalSettings).Clone() ?? new GeneralSettings()
        };

        return enhancedSettings;
    }

    private void OnCountChanged(int channel, int objectCount)
    {
        if (CountChanged != null)
            CountChanged(channel, objectCount);
    }
    /// <summary>
    /// The value is passed to the NativeTracker constructor and from there to its Recognizer
    /// filter.
    /// </summary>
    protected abstract TrackerType GetTrackerType();
}
