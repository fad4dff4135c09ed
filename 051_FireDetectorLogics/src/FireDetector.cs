/*
 * Turns each analysed frame into fire alarm decisions. FireDetector passes the region through a
 * fixed chain of IMotionAnalyzer calls, combines the partial maps into one result map, and reads
 * an active flag and a bright rectangle from it. It then hands the outcome to a small state
 * machine that debounces alarms. The image and group map from each call are kept for the next
 * call, so the calls rely on frames arriving in order. ChannelMap is the per-pixel value grid that
 * moves between these calls.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using SmokeFireDetector.Server.FireDetectorLogics;
using SmokeFireDetectorLogic;

public class FireDetector : IDisposable, IMotionDetector
{
  private bool isAlarm;
  private readonly IMotionAnalyzer fireDetector;
  private readonly FireDebugRecorder alarmChecker;
  private Int32Rect brightArea;

  private int width;
  private int height;

  private ImageData frame;
  private ChannelMap objGroup;

  private readonly Stopwatch[] phasesTimeCounter;

  private DetectorState state;

  private DateTime firstAlarmTime;
  private const int PhasesCount = 3;
  /// <summary>
  /// Quiet period before a new alarm can follow the last frame that was in StrongSmoke.
  /// </summary>
  private readonly TimeSpan limitFireTime = TimeSpan.FromSeconds(30);

  public FireDetector(IMotionAnalyzer fireDetector, FireDebugFlag debugFlag)
  {
    this.fireDetector = fireDetector;
    alarmChecker = new FireDebugRecorder(debugFlag);
    phasesTimeCounter = new Stopwatch[PhasesCount];
    for (int i = 0; i < PhasesCount; i++)
      phasesTimeCounter[i] = new Stopwatch();
  }

  /// <summary>
  /// Also acts as a reset: it clears the alarm flag and firstAlarmTime and caches the rounded size
  /// that CheckImageSize compares against.
  /// </summary>
  public bool IsSizeSupported(Size size)
  {
    isAlarm = false;

    width = (int)Math.Round(size.Width);
    height = (int)Math.Round(size.Height);

    firstAlarmTime = DateTime.MinValue;
    return fireDetector.IsInBounds(width, height);
  }

  /// <summary>
  /// Обработка результата анализа
  /// </summary>
  public DetectionResult2 Analyze(DetectionInput detectFrame)
  {
    // A region of a different size re-runs IsSizeSupported, which resets the debounce state; its
    // return value is ignored here.
    CheckImageSize(detectFrame.Region.Width, detectFrame.Region.Height);

    // Only these three stages are timed, and the stopwatches add up over all calls because Start
    // resumes them without resetting.
    phasesTimeCounter[0].Start();
    ChannelMap objectsGroup = fireDetector.GetRegionValue(detectFrame.Region);
    phasesTimeCounter[0].Stop();

    ChannelMap motionValues = fireDetector.FromMotionMap(detectFrame.MotionMap);

    phasesTimeCounter[1].Start();
    ChannelMap regionValues = fireDetector.SetRegionValue(detectFrame.Region, objectsGroup);
    phasesTimeCounter[1].Stop();

    phasesTimeCounter[2].Start();
    ChannelMap colorValues = fireDetector.MergeRegionValue(detectFrame.Region, objectsGroup);
    phasesTimeCounter[2].Stop();

    // Compares the current image and group map with the ones stored at the end of the previous
    // call.
    ChannelMap changeValues = fireDetector.ComputeColorMap(frame, objGroup, detectFrame.Image, objectsGroup);

    ChannelMap resultValues = fireDetector.ApplyRegion(detectFrame.Region, objectsGroup, regionValues, colorValues, changeValues, motionValues);

    brightArea = fireDetector.GetRect(resultValues);
    isAlarm = fireDetector.IsActive(resultValues);

    alarmChecker.Record(detectFrame.Region, objectsGroup, regionValues, colorValues, resultValues, brightArea);

    frame = detectFrame.Image;
    objGroup = objectsGroup;

    // Scales the pixel rectangle to fractions of the frame, e.g. X 80 of width 320 becomes 0.25.
    Rect brightratioArea = new Rect
    {
      X = (double)brightArea.X / width,
      Y = (double)brightArea.Y / height,
      Width = (double)brightArea.Width / width,
      Height = (double)brightArea.Height / height
    };

    DetectorState newState = isAlarm ? DetectorState.StrongSmoke : DetectorState.NoSmoke;
    return HandleResult(newState, brightratioArea);
  }

  /// <summary>
  /// The first entry into StrongSmoke raises FireAlarmEvent, because firstAlarmTime starts at
  /// MinValue. Each later StrongSmoke frame moves firstAlarmTime forward. A return to StrongSmoke
  /// within 30 s of the last strong frame gives only a visualisation event. A change back to
  /// NoSmoke still emits a visualisation event, and an unchanged NoSmoke frame emits nothing.
  /// </summary>
  private DetectionResult2 HandleResult(DetectorState newState, Rect rect)
  {
    bool stateChanged = (newState != state);
    state = newState;
    if (!stateChanged && (newState == DetectorState.NoSmoke))
      return new DetectionResult2(null, false);

    if (!stateChanged && (newState == DetectorState.StrongSmoke))
      firstAlarmTime = DateTime.UtcNow;

    RawEvent rawEvent = new FireVisualisatorEvent(rect, state);

    bool alarm = false;
    if (stateChanged && (state == DetectorState.StrongSmoke))
    {
      if(DateTime.UtcNow - firstAlarmTime > limitFireTime)
      {
        rawEvent = new FireAlarmEvent(rect);
        alarm = true;
      }
      firstAlarmTime = DateTime.UtcNow;
    }
    return new DetectionResult2(rawEvent, alarm);
  }

  /// <summary>
  /// Returns each timed stage's share of the total, e.g. 30, 50 and 20 ms give 0.3, 0.5 and 0.2.
  /// </summary>
  public double[] GetStageTimings()
  {
    double[] result = new double[PhasesCount];
    long sum = 0;
    for (int i = 0; i < PhasesCount; i++)
      sum += phasesTimeCounter[i].ElapsedMilliseconds;
    for (int i = 0; i < PhasesCount; i++)
      result[i] = (double)phasesTimeCounter[i].ElapsedMilliseconds / sum;
    return result;
  }

  private void CheckImageSize(int width, int height)
  {
    if (width == this.width && height == this.height)
      return;
    IsSizeSupported(new Size(width,height));
  }

  public void Dispose()
  {
  }
}

/// <summary>
/// Holds Width*Height doubles; Indices is not set by either constructor.
/// </summary>
public class ChannelMap
{
  public const double Epsilon = 0.01;

  public int Width;
  public int Height;

  public double[] Values;
  public int[] Indices;

  public ChannelMap(int width, int height)
  {
    this.Width = width;
    this.Height = height;
    Values = new double[Width * Height];
  }

  /// <summary>
  /// Copies Values into a new array, so the two maps do not share storage; Indices is not copied.
  /// </summary>
  public ChannelMap(ChannelMap old)
  {
    Width = old.Width;
    Height = old.Height;
    Values = new double[Width * Height];
    Array.Copy(old.Values, Values, old.Values.Length);
  }
}
