/*
 * Hosts the smoke and fire detectors as a video analyst plugin. Initialize stores the channel
 * settings and the resizer. Each processed frame is scaled down toward 320x240, and the detectors
 * are created lazily from the first scaled size. Each frame goes to every detector in list order,
 * and their events are raised through GenerateEvent. A failed detector setup sets _isError, after
 * which frames are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

using Gardalor;
using Gardalor.Analysis;
using Gardalor.Services;
using SmokeFireDetector.Server.FireDetectorLogics;
using SmokeFireDetectorLogic;

[PluginHasSettings]
[Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
[PluginGUILocalizedName("Plugins.SmokeFireDetector.PluginName")]
public unsafe class SmokeFireAnalyst : VideoAnalyst
{
  #region Поля

  private List<IMotionDetector> _detectors;

  private bool _isInitialized;

  private bool _isError;

  private SmokeFireDetectorLogic.SmokeFireDetectorSettings settings;

  private IImageResizer scaleManager;


  #endregion

  public const string ResourcePath = "Plugins\\SmokeFireDetector\\Resources\\";

  public override void Initialize(Guid id, IPluginAnalystToolSet analystTools, PluginEnvironment env)
  {
    settings = env.pluginSettings.channelSpecificSettings as SmokeFireDetectorLogic.SmokeFireDetectorSettings;
    if(settings==null)
      settings = SmokeFireDetectorLogic.SmokeFireDetectorSettings.DefaultSettings();
    _isInitialized = false;
    scaleManager = analystTools.ImageResizer;
  }

  public override void Process(ImageData frame, MotionMap motionMap, BackgroundImage backgroundImage)
  {
    if (_isError)
      return;

    // Uses the smaller ratio, so both sides land at or above 320x240. For example, 1920x1080 gives
    // ratios 6 and 4.5, so scale is 4.5 and the size becomes 427x240.
    double scale = Math.Min(frame.Width / 320.0, frame.Height / 240.0);
    int scaleWidth = (int)Math.Round(frame.Width / scale);
    int scaleHeight = (int)Math.Round(frame.Height / scale);
    System.Drawing.Size scaleSize = new System.Drawing.Size(scaleWidth, scaleHeight);
    frame = scaleManager.ScaleImage(frame, scaleSize, ScaleQuality.Middle);
    ImageBuffer normalFrame = new ImageBuffer();
    try
    {
      // If InitDetectors throws, _isError is already set, so later frames return early.
      if (!_isInitialized)
      {
        InitDetectors(scaleWidth, scaleHeight);
        _isInitialized = true;
      }
      normalFrame.Width = frame.Width;
      normalFrame.Height = frame.Height;
      normalFrame.Stride = frame.Stride;

      // Pins the scaled pixels so that normalFrame.Data stays valid while every detector runs.
      fixed (byte* pBuf = frame.Data)
      {
        normalFrame.Data = pBuf;
        DetectionInput detectFrame = new DetectionInput(motionMap, normalFrame, frame);
        foreach (IMotionDetector detector in _detectors)
        {
          var eventInfo = detector.Analyze(detectFrame);
          if (eventInfo.DetectorEvent != null)
            GenerateEvent(eventInfo.DetectorEvent, eventInfo.IsAlarmEvent);
        }
      }
    }
    catch (SEHException)
    {
      throw;
    }
  }

  private void InitDetectors(int width, int height)
  {
    _detectors = new List<IMotionDetector>();

    // The smoke detector is added before the fire detector, so its events are raised first for
    // each frame.
    if (this.settings.DetectSmoke)
      _detectors.Add(new SmokeDetector());

    if (this.settings.DetectFire)
    {
      if (this.settings.FireLogicType == FireLogicType.FastAlarm)
        _detectors.Add(new FireDetector(new FireClassifierStub(), FireDebugFlag.None));
      else
        _detectors.Add(new FireDetector(new ThresholdFireClassifier(0.6, 1e-06, 5.0, 10.0, 8.1), FireDebugFlag.None));
    }

    foreach (IMotionDetector detector in _detectors)
    {
      // A failing fire detector only sets _isError; a failing smoke detector also throws with the
      // path parts it used.
      if (!detector.IsSizeSupported(new Size(width, height)))
      {
        _isError = true;
        if (detector is SmokeDetector)
          throw new DirectoryNotFoundException($"Не найден каталог классификатора детектора дыма: AppInfo.AppPath = {SettingsUtils.appInfo.AppPath}, " +
                                               $"ClassifierPath = {ResourcePath}, ClassifierName = {SmokeDetector.ClassifierFolderName}");
      }
    }
  }

  public override void Dispose()
  {
    if (_detectors != null)
    {
      foreach (IMotionDetector detector in _detectors)
        detector.Dispose();
      _detectors.Clear();
      _detectors = null;
    }
  }

  /// <summary>
  /// Returns the channel settings unchanged.
  /// </summary>
  public override Gardalor.PluginSettings SetSettings(Guid id,ISettingsHost host, PluginSettings channelSettings)
  {
    return channelSettings;
  }

  /// <summary>
  /// Интервал обработки
  /// </summary>
  public override TimeSpan MinTimeBetweenFrames
  {
    // Frames are requested at least 100 ms apart.
    get { return new TimeSpan(0, 0, 0, 0, 100); }
  }
}
