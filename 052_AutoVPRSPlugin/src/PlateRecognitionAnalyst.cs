/*
 * Licence-plate analyst that separates the host's frame callback from recognition through a queue.
 * Initialize loads channel settings and starts one background thread. Process copies frames into
 * the queue while motion is present and for two seconds after it stops. The thread drains the
 * queue, runs the engine through a FrameProcessor and hands each detected plate on. Dispose sets
 * the stop flag, waits for the thread and empties the queue. Settings reach the host as packed
 * bytes or as an object that also lists the allowed countries.
 */
using Gardalor;
using Gardalor.Analysis;
using AutoVPRSPlugin;
using CommonTools.DataQueue;
using PlateRecognition;
using PlateRecognition.Common;
using PlateRecognition.Server.Calvara.Engine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

[System.Runtime.InteropServices.Guid("b102c212-4e53-3ba0-83a3-e761274bcba9")]
[PluginHasSettings]
[PluginGUILocalizedName("AutoVPRSPlugin.CalvaraFullPluginName")]
class PlateRecognitionAnalyst : PlateAnalystBase
{
    private Thread _threadProcHnd;
    /// <summary>
    /// Stop flag that the worker loop reads on each pass; it is volatile so the worker sees the
    /// write made by Dispose.
    /// </summary>
    private volatile bool stopHnd;

    /// <summary>
    /// Set only after the worker thread has started; Dispose joins the thread only when this is
    /// true.
    /// </summary>
    private volatile bool isMultithreadingAllowed;
    private FrameProcessor _frameProcessor;
    /// <summary>
    /// Hand-off between Process on the host's thread and ThreadProc on the worker; Dispose sets it
    /// to null.
    /// </summary>
    private DataQueue<FrameData> _queue = new DataQueue<FrameData>(10, false, false);
    private readonly object mulrthreadingLockObject = new object();
    /// <summary>
    /// Smallest plate height (Y2 - Y1) seen so far, starting at 200. With auto-scale on, the engine
    /// scale is this value divided by 150.
    /// </summary>
    private double _plateWinAnalyzedWidth = 200;
    /// <summary>
    /// UTC time at which the last frame with motion was queued; MinValue means no such frame has
    /// been queued yet.
    /// </summary>
    private DateTime _lastBackgroundDetectionPacket = DateTime.MinValue;

#region Destructors/Constructors/Parsers
    protected override void DisposeNativeResources() //освободить неуправляемые ресурсы в первую очередь
    {
        try
        {
            Dispose();
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogInfoException(ex, "~CalvaraPlateRecognitionAnalyst");
        }
    }
#endregion

#region Methods
    /// <inheritdoc/>
    public override void Initialize(Guid pluginInstId, IPluginAnalystToolSet toolset, PluginEnvironment product)
    {
        base.Initialize(pluginInstId, toolset, product);

        try
        {
            stopHnd = false;
            // Fails early, naming the searched path, when the engine library is missing; the catch
            // below logs this and rethrows it as CarException.
            if (!EngineLibraryPaths.CheckEngineLibraryExists())
                throw new DirectoryNotFoundException($"Путь поиска: {EngineLibraryPaths.EngineSystemPath}");

            SettingsManager.GetChannelSettings(ChannelSettings);
            _threadProcHnd = new Thread(ThreadProc)
            {
                IsBackground = true,
                Name = "PlateAnalise",
                Priority = SDKCommon.DefaultPluginThreadPriority
            };
            // The settings object is the thread argument; ThreadProc returns at once if it is not
            // a ChannelSettings or if plate analysis is disabled.
            _threadProcHnd.Start(ChannelSettings);
            // Set only after Start succeeds, so a failed Initialize leaves Dispose with no thread
            // to join.
            isMultithreadingAllowed = true;
        }
        catch (Exception ex)
        {
            var message = "Error init auto plate module";
            PlateRecognitionCommon.Logger.LogInfoException(ex, message);
            throw new CarException(message, ex);
        }
    }

    /// <inheritdoc/>
    public override void Process(ImageData frame, MotionMap movings, BackgroundImage background)
    {
        try
        {
            // Until the first frame with motion arrives, frames without motion are dropped.
            if (_lastBackgroundDetectionPacket == DateTime.MinValue)
            {
                if (movings?.motionObjects == null)
                {
                    return;
                }
                FrameData packetFrame = new FrameData(frame.Timestamp, frame.Width, frame.Height, frame.Stride, frame.Data, movings);
                // The two-second window is measured with the wall clock at enqueue time, not with
                // the frame's Timestamp.
                _lastBackgroundDetectionPacket = DateTime.UtcNow;
                _queue.Enqueue(packetFrame);
            }
            else
            {
                if (movings?.motionObjects == null)
                {
                    // Frames without motion are still queued for up to two seconds after the last
                    // motion frame. With motion queued at 10.0 s, a still frame at 11.5 s is
                    // queued and one at 12.1 s is dropped.
                    if ((DateTime.UtcNow - _lastBackgroundDetectionPacket).TotalSeconds <= 2)
                    {
                        FrameData packetFrame = new FrameData(frame.Timestamp, frame.Width, frame.Height, frame.Stride, frame.Data, null);
                        _queue.Enqueue(packetFrame);
                    }
                }
                else
                {
                    FrameData packetFrame = new FrameData(frame.Timestamp, frame.Width, frame.Height, frame.Stride, frame.Data, movings);
                    _lastBackgroundDetectionPacket = DateTime.UtcNow;
                    _queue.Enqueue(packetFrame);
                }
            }



        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "Ошибка при попытке обработать кадр");
        }


    }

    /// <inheritdoc/>
    public override void Dispose()
    {
        try
        {
            // A second call returns here, because stopHnd stays true after the first call.
            if (stopHnd)
                return;

            if (!stopHnd)
            {
                lock (mulrthreadingLockObject)
                {
                    stopHnd = true;
                }
                if (isMultithreadingAllowed)
                {
                    if (_threadProcHnd != null && _threadProcHnd.IsAlive)
                        _threadProcHnd.Join(120 * 1000);
                    isMultithreadingAllowed = false;
                }
            }
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "Ошибка при попытке освободить ресурсы авто модуля");
        }
        finally
        {
            // Runs even if the join threw. Any later call to Process meets the null queue, and its
            // catch only logs the error.
            _queue?.Clear();
            _queue = null;
            GC.SuppressFinalize(this);
            GC.Collect();
        }
        base.Dispose();
    }

    /// <inheritdoc/>
    public override VAPixelFormat PixelFormat
    {
        get
        {
            return VAPixelFormat.BGR24;
        }
    }

    /// <inheritdoc/>
    public override TimeSpan MinTimeBetweenFrames
    {
        get
        {
            // The host is asked for at least 80 ms between frames, which is at most 12.5 frames
            // per second.
            return TimeSpan.FromMilliseconds(80);
        }
    }

    /// <inheritdoc/>
    public override PluginSettings SetSettings(Guid pluginInstId, ISettingsHost settingsHost, PluginSettings settings)
    {
        // Settings given through this overload are returned unchanged; only the byte-array
        // overload stores them.
        return settings;
    }

#region Callbacks



    private void ThreadProc(object channelSettingsObj)
    {
        try
        {
            ChannelSettings channelSettings = channelSettingsObj as ChannelSettings;
            // With plate analysis disabled, the thread ends here and no sensor is created.
            if (channelSettings == null || !channelSettings.PluginPlateAnaliseEnabled)
                return;


            int frWidth = 0, frHeight = 0;
            uint frameCounter = 0;

            // Passed by ref to ProcessDetectedPlate for every plate, so its contents carry over
            // from frame to frame on this thread.
            Dictionary<uint, string> lastDetectedPlates = new Dictionary<uint, string>();
            // Once PrepareFrame sets this, later frames skip the SDK check and preparation and go
            // through SetFrameData instead.
            bool sensorErrorOccured = false;
            RecognitionContext sensor = null;

            bool isDebuggerAttached = Debugger.IsAttached;

            // The worker does not dequeue anything during these 10 seconds.
            Thread.Sleep(10 * 1000);

            try
            {
                // The context and the processor are built under a lock held on a static member of
                // PlateAnalystBase, so their creation is serialized across all analysts.
                lock (PlateAnalystBase.LockObjects)
                {

                    sensor = new RecognitionContext();
                    _frameProcessor = new FrameProcessor(channelSettings, sensor);
                }


                while (!stopHnd)
                {
                    // A null result is skipped, and the loop checks stopHnd again before the next
                    // wait.
                    FrameData frame = _queue.Dequeue(500);
                    if (frame != null)
                    {
                        PlateResult[] detectedPlates = SensorGetFullFrameByNumberPlateIndex(isDebuggerAttached, frame, channelSettings, sensor, frameCounter, ref sensorErrorOccured, ref frWidth, ref frHeight);
                        if (detectedPlates != null && detectedPlates.Length > 0)
                        {
                            for (int i = 0; i < detectedPlates.Length; i++)
                            {
                                if (channelSettings.ModuleEnableAutoScale)
                                {
                                    // The tracked size only ever shrinks. A 60-pixel-tall plate
                                    // after the start value of 200 sets it to 60, so the next
                                    // frame is scaled by 60 / 150 = 0.4.
                                    if ((detectedPlates[i].Y2 - detectedPlates[i].Y1) < _plateWinAnalyzedWidth)
                                    {
                                        _plateWinAnalyzedWidth = (detectedPlates[i].Y2 - detectedPlates[i].Y1);
                                    }
                                }
                                _frameProcessor.ProcessDetectedPlate(ref lastDetectedPlates, detectedPlates[i], ref _listPlateHandlers, frame);
                            }
                        }

                        frameCounter++;
                    }
                }
            }
            finally
            {
                // The context is disposed and the processor stopped whenever the loop exits,
                // including on an exception from recognition.
                sensor?.Dispose();
                _frameProcessor?.StopProcessing();
            }
        }
        catch (ThreadAbortException ex)
        {
            // Both catches only log; after either one the worker has ended, and frames left in the
            // queue are not processed.
            PlateRecognitionCommon.Logger.LogException(ex, "Process one frame And Abort");
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "Process one frame");
        }
    }

    public static object BuildSettingsWithCountries()
    {
        try
        {
            ChannelSettings channelSettings = SettingsManager.GetChannelSettings(null);
            GeneralSettings generalSettings = SettingsManager.GetGeneralSettings(null);
            ServersCalvaraCountriesParser parser = new ServersCalvaraCountriesParser();

            SettingsWithAllowedCountries data = new SettingsWithAllowedCountries
            {
                ChannelSettings = channelSettings,
                GeneralSettings = generalSettings,
                AllAllowedCountries = parser.GetAllAllowedCountries,
            };

            return data;
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogInfoException(ex, "Автономера Complete. Ошибка при обработке запроса на получение настроек на сервере.");
            // On failure the error is logged and an empty bundle is returned, so callers get an
            // object rather than an exception.
            return new SettingsWithAllowedCountries();
        }
    }

    /// <inheritdoc/>
    public override object GetAdditionalInfo()
    {
        // Both return paths above produce a SettingsWithAllowedCountries, so this cast never
        // yields null.
        return BuildSettingsWithCountries() as SettingsWithAllowedCountries;
    }

    /// <inheritdoc/>
    public override void SetSettings(byte[] byteArray)
    {
        using (var stream = new MemoryStream(byteArray))
        {
            // Reads a packed ChannelSettings from the host's bytes; a null array throws in the
            // MemoryStream constructor and is not caught here.
            ChannelSettings settingsClient = SettingsSerializer.UnpackObjectPart<ChannelSettings>(stream);
            SettingsManager.GetChannelSettings(settingsClient);

            // The unpacked object replaces ChannelSettings, but the running worker keeps the
            // settings object it was started with.
            ChannelSettings = settingsClient;
        }
    }

    public override byte[] GetBinarySettings()
    {
        using (var stream = new MemoryStream())
        {
            // When no settings are held yet, the ones from SettingsManager are packed instead, so
            // the host always gets bytes.
            SettingsSerializer.PackObjectPart(stream, ChannelSettings ?? SettingsManager.GetChannelSettings(null));
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Main image process and plate recognition function
    /// </summary>
    /// <returns>Plates recognized on the frame</returns>
    PlateResult[] SensorGetFullFrameByNumberPlateIndex(bool isDebuggerAttached, FrameData frame, ChannelSettings channelSetting, RecognitionContext sensor, uint n, ref bool sensorErrorOccured, ref int frWidth, ref int frHeight)
    {
        // Under a debugger the engine is bypassed: each frame waits 10 seconds and then yields one
        // generated plate.
        if (isDebuggerAttached)
        {
            Thread.Sleep(10 * 1000);
            return CreateTestPlates();
        }

        if (!sensorErrorOccured)
            try
            {
                EngineSystemVerification();

                // A false result means the frame could not be prepared; an empty array is returned
                // and the caller still counts the frame.
                if (!_frameProcessor.PrepareFrame(ref sensorErrorOccured, ref frWidth, ref frHeight, PlateAnalystBase.LockObjects, frame))
                    return new PlateResult[0];
            }
            catch (Exception)
            {
                // Any failure in verification or preparation leads to a licence check and is then
                // rethrown, which ends the worker loop.
                base.CheckLicense();
                throw;
            }
        else
            _frameProcessor.SetFrameData(ref frWidth, ref frHeight, frame);


        // Scale is applied only once the sensor reports it is ready; with the start value of 200
        // it is 200 / 150 ≈ 1.33.
        if (channelSetting.ModuleEnableAutoScale && sensor.IsReady)          //уменьшаем размер для ускорения перебора (при уменьшении размера в 2 раза перебор выполняется в ~4 раза быстрее)
        {
            sensor.SetScale(_plateWinAnalyzedWidth / 150);
        }

        // Both plate scale factors must be positive for either of them to be applied.
        if ((channelSetting.PlateScaleFactorHeight > 0 && channelSetting.PlateScaleFactorWidth > 0) && sensor.IsReady)
        {
            sensor.SetPlateScaleFactor(channelSetting.PlateScaleFactorWidth, channelSetting.PlateScaleFactorHeight);
        }
        // Passes the current value of stopHnd, the frame counter and the lock object that Dispose
        // also uses.
        return _frameProcessor.RecognizePlates(frame, stopHnd, n, mulrthreadingLockObject);
    }

    private static void EngineSystemVerification()
    {
        // Returns silently when the SDK version matches; otherwise the exception message names
        // both the required and the installed versions.
        if (SdkPaths.IsSdkVersionCurrent())
            return;

        throw new CarException(string.Format("Fail required sdk version ({0}), ", SdkPaths.SdkVersion) + string.Format("installed ({0})", SdkPaths.ReadSdkVersion()));
    }

    private static PlateResult[] CreateTestPlates()
    {
        Random random = new Random(Guid.NewGuid().GetHashCode());
        return new[]
        {
            new PlateResult
            {
                // The middle digits run from 902 to 997, since the upper bound of Next is
                // exclusive. The time fields are DateTime ticks divided by 10, which gives
                // microseconds.
                Number = string.Concat("e", random.Next(902, 998), "oe159"),
                Format = "zXXXzz|xxx",
                Timestamp = DateTime.UtcNow.Ticks / 10,
                StartTime = DateTime.UtcNow.Ticks / 10,
                EndTime = DateTime.UtcNow.Ticks / 10
            }
        };
    }
#endregion
#endregion
}
