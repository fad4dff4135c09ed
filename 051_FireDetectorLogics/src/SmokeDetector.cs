/*
 * Runs smoke detection through the native library and maps its score to a smoke state.
 * IsSizeSupported creates the native detector from the classifier folder path. Analyze feeds each
 * frame to it and reads a result only after a one-minute warm-up. HandleResult turns state changes
 * into visualisation or alarm events.
 */
using System;
using Gardalor.Analysis;
using System.IO;
using System.Windows;
using Gardalor.RealTimeFrameProviding;
using SmokeFireDetectorLogic;

public class SmokeDetector : IDisposable, IMotionDetector
{
  private readonly TimeSpan resetTime = TimeSpan.FromMinutes(1);
  private IntPtr explosionDetector;
  private DetectorState state;
  private const double smokeStartProb = 0.7;
  private const double smokeMidProb = 0.85;
  public const string ClassifierFolderName = "SmokeClassifier";
  private const int debugDumpFlags = 0;
  private DateTime lastInitTime;

  /// <summary>
  /// Инициализирует анализ события
  /// </summary>
  public bool IsSizeSupported(Size size)
  {
    // Each call starts over with a zero handle and NoSmoke; an earlier native detector is not
    // cleared here.
    explosionDetector = new IntPtr();
    state = DetectorState.NoSmoke;
    string classifierPath = Path.Combine(SettingsUtils.appInfo.AppPath, SmokeFireAnalyst.ResourcePath, SmokeDetector.ClassifierFolderName);

    NativeBuffer s = new NativeBuffer();
    s.Length = classifierPath.Length;
    var buf = new byte[s.Length];
    // Each UTF-16 char is narrowed to one byte, keeping its low 8 bits, and no terminator is
    // added; the length travels in s.Length.
    for (int i = 0; i < s.Length; ++i)
      buf[i] = (byte)classifierPath[i];
    Int32 width = (int)Math.Round(size.Width);
    Int32 height = (int)Math.Round(size.Height);
    bool res;
    unsafe
    {
      // The buffer stays pinned only for the duration of the init call.
      fixed (byte* ptr = buf)
      {
        s.Data = ptr;
        res = NativeDetector.InitBigDetector(ref explosionDetector, width, height, ref s) == 0;
      }

    }
    lastInitTime = DateTime.Now;
    return res;
  }



  /// <summary>
  /// Обработка результата анализа
  /// </summary>
  public DetectionResult2 Analyze(DetectionInput detectFrame)
  {
    NativeDetector.ProcessBigDetector(ref explosionDetector, ref detectFrame.Region);

    DetectionResult res = new DetectionResult();
    // During the first minute after init, res keeps its default Score of 0, so the state stays
    // NoSmoke.
    if (DateTime.Now.Subtract(lastInitTime) > resetTime)
    {
      NativeDetector.GetResultBigDetector(ref explosionDetector, ref res);
    }
    DetectorState newState = DetectorState.NoSmoke;
    // Thresholds: a score of 0.8 gives WeakSmoke, 0.85 or more gives StrongSmoke, and anything
    // below 0.7 gives NoSmoke.
    if ((res.Score >= smokeStartProb) && (res.Score < smokeMidProb))
      newState = DetectorState.WeakSmoke;
    else if (res.Score >= smokeMidProb)
      newState = DetectorState.StrongSmoke;

    return HandleResult(newState, res.GetBounds());
  }

  private DetectionResult2 HandleResult(DetectorState newState, System.Windows.Rect rect)
  {
    bool stateChanged = (newState != state);
    state = newState;
    if (!stateChanged && (newState == DetectorState.NoSmoke))
      return new DetectionResult2(null, false);

    RawEvent rawEvent = new SmokeVisualisatorEvent(rect, state);

    bool alarm = false;
    // Only a change into StrongSmoke raises an alarm; staying strong repeats visualisation events.
    if (stateChanged && (state == DetectorState.StrongSmoke))
    {
      rawEvent = new SmokeAlarmEvent(rect);
      alarm = true;
    }
    return new DetectionResult2(rawEvent, alarm);
  }

  public void Dispose()
  {
    // A zero handle means the native detector was never created.
    if (explosionDetector == IntPtr.Zero)
      return;

    NativeDetector.ClearBigDetector(ref explosionDetector);
  }
}
