using System;
using Analysis.Bricks;

/// <summary>A grey image handed to a background model.</summary>
class SafeBackgroundData : SafeData<PairRecord>
{
    public SafeBackgroundData(SafeImage image)
        : base(new PairRecord { Body = image.Target })
    {
    }
}

/// <summary>
/// What an update strategy did: the backgrounds it got (see the strategies for which model each
/// comes from) and which models were updated.
/// </summary>
class StrategyResult
{
    public SafeBackgroundResult WithLowering;
    public SafeBackgroundResult WithIncreased;
    public SafeBackgroundResult Fixed;
    public bool IsUpdatedFixed;
    public bool IsUpdatedWithLowering;
    public bool IsUpdatedWithIncreased;
}

/// <summary>A mask of a picture, one byte a pixel row by row; non-zero is set.</summary>
class SafeMask
{
    private readonly byte[] _mask;

    public SafeMask(byte[] mask)
    {
        _mask = mask;
    }

    public byte this[int index]
    {
        get { return _mask[index]; }
    }
}

/// <summary>A found region: its corner and size in fractions of the picture.</summary>
class ObjectRegion
{
    public System.Windows.Point Location;
    public System.Windows.Size Size;
}

/// <summary>Whether a tracked object was found again in an analysed frame.</summary>
class ObjectEvent
{
    public ObjectEvent(bool isDetected, DateTime time)
    {
        IsDetected = isDetected;
        Time = time;
    }

    public bool IsDetected { get; private set; }

    public DateTime Time { get; private set; }
}

/// <summary>Weighs the detections of one tracked object.</summary>
abstract class ObjectAnalyzer
{
    public abstract void Update(ObjectEvent objectEvent);

    /// <summary>Preparing before the first detection, Updating while it is watched, Ready when it has been watched long enough.</summary>
    public abstract UpdateState GetState();

    /// <summary>Whether the detections so far say that the object is there.</summary>
    public abstract bool UpdateBackground();
}

/// <summary>
/// A sequential test of an object's presence: p is the chance of finding an object that is there,
/// q of finding one that is not; each detection adds log(p/q) and each miss log((1-p)/(1-q)), and
/// the object counts as there while the sum is above 0. The decision is taken once the object has
/// been watched for the alarm time.
/// </summary>
class AlarmSettings : ObjectAnalyzer
{
    private readonly double _hitWeight;
    private readonly double _missWeight;
    private readonly TimeSpan _alarmTime;
    private DateTime? _first;
    private DateTime _last;
    private double _evidence;

    public AlarmSettings(float p, TimeSpan alarmTime, float q)
    {
        _hitWeight = Math.Log(p / q);
        _missWeight = Math.Log((1 - p) / (1 - q));
        _alarmTime = alarmTime;
    }

    public override void Update(ObjectEvent objectEvent)
    {
        if (_first == null)
            _first = objectEvent.Time;
        _last = objectEvent.Time;
        _evidence += objectEvent.IsDetected ? _hitWeight : _missWeight;
    }

    public override UpdateState GetState()
    {
        if (_first == null)
            return UpdateState.Preparing;
        return _last - _first.Value >= _alarmTime ? UpdateState.Ready : UpdateState.Updating;
    }

    public override bool UpdateBackground()
    {
        return _evidence > 0;
    }
}

[AttributeUsage(AttributeTargets.Class)]
class PluginDescriptorAttribute : Attribute
{
}
