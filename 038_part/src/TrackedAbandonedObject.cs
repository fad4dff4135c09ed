/*
 * Holds the tracking state for one candidate object: a position record that carries its id,
 * rectangle and state, along with zones, first-seen time, scale, an alarm flag and a confidence
 * value. Confidence starts at 1 and is updated as an exponential moving average of detection hits
 * with weight 0.05, and HasConfidence compares it with 0.1. The constructor leaves Analyzer unset,
 * so it must be assigned before ApplyObjectEvent or CanRaiseAlarm, which both call it.
 */
using System;
using AbandonedObject.Common;
using GUISDK;

class TrackedAbandonedObject
{
    /// <summary>
    /// Оставляем вклад как есть, если обнаружен
    /// </summary>
    const double k_ObjDetectedW = 0.05;
    /// <summary>
    /// Порог для принятия решения о том, что
    /// объект появился
    /// </summary>
    const double ThresholdW = 0.1;

    public ObjectAnalyzer Analyzer;

    readonly AbandonedObjectPositionData _data;
    ZoneBase[] _zones;
    DateTime _firstSeen;

    double _scaleX;
    double _scaleY;
    bool _isAlarmRaised;
    double _confidence;

    /// <summary>
    /// Position and State read and write through _data, so anyone holding PositionData sees the
    /// changes.
    /// </summary>
    public Guid Id => _data.Id;
    public AbandonedObjectPositionData PositionData => _data;
    public System.Windows.Rect Position
    {
        get => _data.Position;
        set => _data.Position = value;
    }
    public AbandonedObjectState State
    {
        get => _data.State;
        set => _data.State = value;
    }
    public ZoneBase[] Zones
    {
        get => _zones;
        set => _zones = value;
    }
    public DateTime FirstSeen
    {
        get => _firstSeen;
        set => _firstSeen = value;
    }
    public double ScaleX
    {
        get => _scaleX;
        set => _scaleX = value;
    }
    public double ScaleY
    {
        get => _scaleY;
        set => _scaleY = value;
    }
    public bool IsAlarmRaised
    {
        get => _isAlarmRaised;
        set => _isAlarmRaised = value;
    }

    public bool HasConfidence => Confidence > ThresholdW;

    public double Confidence
    {
        get => _confidence;
        private set => _confidence = value;
    }

    public int ZoneCount => Zones?.Length ?? 0;

    /// <summary>
    /// Each instance gets a new Guid; createdTime becomes FirstSeen, while startTime is stored only
    /// in the position record.
    /// </summary>
    public TrackedAbandonedObject(System.Windows.Rect position, DateTime createdTime, Guid cameraId, DateTime startTime)
    {
        var guid = Guid.NewGuid();
        _data = new AbandonedObjectPositionData(position, guid, cameraId, startTime);
        FirstSeen = createdTime;
        ScaleX = 1.0;
        ScaleY = 1.0;
        Confidence = 1.0;
        State = AbandonedObjectState.New;
    }

    /// <summary>
    /// A miss multiplies confidence by 0.95, so starting from 1.0 it takes 45 consecutive misses
    /// (0.95^45 = 0.0995) to fall below the 0.1 threshold, while a hit moves it 5% of the way
    /// toward 1.
    /// </summary>
    public void UpdateProbWeight(bool objDetected)
    {
        var x = objDetected ? 1d : 0d;
        this.Confidence = (k_ObjDetectedW * x) + (1 - k_ObjDetectedW) * this.Confidence;
    }

    public void ApplyObjectEvent(ObjectEvent objectEvent)
    {
        Analyzer.Update(objectEvent);
    }

    /// <summary>
    /// Because &amp;&amp; short-circuits, UpdateBackground is called only when the analyzer reports
    /// Ready.
    /// </summary>
    public bool CanRaiseAlarm()
    {
        return Analyzer.GetState() == Analysis.Bricks.UpdateState.Ready && Analyzer.UpdateBackground();
    }
}
