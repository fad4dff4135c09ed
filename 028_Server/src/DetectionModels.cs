/*
 * Holds the data passed between detection steps: weak classifiers grouped by scale, scored and
 * tracked regions, and frame detections bundled into timestamped samples. All of these types are
 * immutable holders except two. ScaleLevel exposes a list that callers fill. TrajectoryTracker
 * accumulates samples and keeps missed and active frame counts, which callers drive through
 * MissedFrames, IsActive and AddSample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using HardHatDetection.Common;

internal sealed class ScaleLevel
{
    internal const string LevelTag = "W4";

    /// <summary>
    /// The list reference is fixed but exposed as mutable, so callers add weak classifiers to it
    /// after construction.
    /// </summary>
    private readonly List<WeakClassifier> _weakClassifiers;
    private readonly int _scale;

    public List<WeakClassifier> WeakClassifiers => _weakClassifiers;

    public int Scale => _scale;

    public ScaleLevel(int scale)
    {
        _weakClassifiers = new List<WeakClassifier>();
        _scale = scale;
    }
}

internal sealed class ScoredRegion
{
    private readonly double _score;
    private readonly System.Windows.Rect _bounds;

    public double Score => _score;

    public System.Windows.Rect Bounds => _bounds;

    public ScoredRegion(double score, System.Windows.Rect bounds)
    {
        _score = score;
        _bounds = bounds;
    }
}

internal sealed class TrackedRegion
{
    private readonly System.Windows.Rect _bounds;
    private readonly DetectionRegion _tracker;

    public System.Windows.Rect Bounds => _bounds;

    public DetectionRegion Tracker => _tracker;

    public TrackedRegion(System.Windows.Rect bounds, DetectionRegion tracker)
    {
        _bounds = bounds;
        _tracker = tracker;
    }
}

internal sealed class DetectionSample
{
    private readonly TrackedRegion _trackedRegion;
    private readonly FrameDetection _frameDetection;
    private readonly DetectionResultType _resultType;
    private readonly DateTime _localTime;

    public TrackedRegion TrackedRegion => _trackedRegion;

    public FrameDetection FrameDetection => _frameDetection;

    public DetectionResultType ResultType => _resultType;

    public DateTime LocalTime => _localTime;

    public DetectionSample(TrackedRegion trackedRegion, FrameDetection frameDetection, DetectionResultType resultType, DateTime localTime)
    {
        _trackedRegion = trackedRegion;
        _frameDetection = frameDetection;
        _resultType = resultType;
        _localTime = localTime;
    }
}

internal sealed class FrameDetection
{
    private readonly ImageData _frameImage;
    private readonly ImageData _referenceImage;
    /// <summary>
    /// The frame carries its bounds both as a double-based WPF Rect and as an integer
    /// System.Drawing.Rectangle.
    /// </summary>
    private readonly System.Windows.Rect _bounds;
    private readonly System.Drawing.Rectangle _region;

    public ImageData FrameImage => _frameImage;

    public ImageData ReferenceImage => _referenceImage;

    public System.Windows.Rect Bounds => _bounds;

    public System.Drawing.Rectangle Region => _region;

    /// <summary>
    /// A detection built with a null reference image reports false here.
    /// </summary>
    public bool HasReference => ReferenceImage != null;

    public FrameDetection(ImageData frameImage, ImageData referenceImage, System.Windows.Rect bounds, System.Drawing.Rectangle region)
    {
        _frameImage = frameImage;
        _referenceImage = referenceImage;
        _bounds = bounds;
        _region = region;
    }
}

internal sealed class TrajectoryTracker
{
    private readonly List<DetectionSample> _samples;
    private bool _isActive;
    private int _missedFrames;
    private int _activeFrameCount;

    public IReadOnlyList<DetectionSample> Samples => _samples;

    public bool IsActive
    {
        get => _isActive;
        set
        {
            _isActive = value;
            // Activating starts the active count at 1 only while it is still 0, so samples added
            // before the first activation are not counted and reactivating never resets it. For
            // example, two AddSample calls leave 0, IsActive = true makes it 1, and one more
            // AddSample makes it 2.
            if (value && (ActiveFrameCount == 0))
            {
                ActiveFrameCount++;
            }
        }
    }

    /// <summary>
    /// Only AddSample resets this to 0; incrementing it on frames that have no sample is left to
    /// callers.
    /// </summary>
    public int MissedFrames
    {
        get => _missedFrames;
        set => _missedFrames = value;
    }

    public int ActiveFrameCount
    {
        get => _activeFrameCount;
        private set => _activeFrameCount = value;
    }

    public TrajectoryTracker()
    {
        MissedFrames = 0;
        ActiveFrameCount = 0;

        _samples = new List<DetectionSample>();
    }

    public void AddSample(DetectionSample sample)
    {
        _samples.Add(sample);
        // Once counting has begun, every sample is counted, whether or not the tracker is
        // currently active.
        if (ActiveFrameCount > 0)
        {
            ActiveFrameCount++;
        }

        MissedFrames = 0;
    }

    /// <summary>
    /// With no samples this reports an inactive HumanWithoutHardHat state with an empty rectangle.
    /// </summary>
    public TrajectoryState GetCurrentState()
    {
        var last = Samples.LastOrDefault();
        if (last != null)
        {
            // The state mirrors the newest sample's result type and tracked bounds, plus the
            // current active flag and count.
            return new TrajectoryState(last.ResultType, last.TrackedRegion.Bounds, IsActive, ActiveFrameCount);
        }

        return new TrajectoryState(DetectionResultType.HumanWithoutHardHat, new System.Windows.Rect(), false, 0);
    }
}

/// <summary>
/// Holds a weight list, a threshold and an accepted flag, set once; the weights list is kept as
/// passed.
/// </summary>
internal sealed class WeakClassifier
{
    private readonly IReadOnlyList<double> _weights;
    private readonly double _threshold;
    private readonly bool _isAccepted;

    public IReadOnlyList<double> Weights => _weights;

    public double Threshold => _threshold;

    public bool IsAccepted => _isAccepted;

    public WeakClassifier(IReadOnlyList<double> weights, double threshold, bool isAccepted)
    {
        _weights = weights;
        _threshold = threshold;
        _isAccepted = isAccepted;
    }
}
