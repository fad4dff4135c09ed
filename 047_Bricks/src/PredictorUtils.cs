/*
 * Keeps a sliding window of timed samples and the state derived from it. AddSample appends a
 * sample and then runs TrimWindow and RepairState in that order, so the state is rebuilt from the
 * trimmed window. LinearPredictor reads each sample's Time as a duration: it becomes Ready once
 * the summed durations reach the period, and it drops the oldest samples while the rest still
 * cover that period. ThresholdTimeWindow counts the duration of low-value samples, which
 * ProlongationAllowed compares with the period. Homography maps a point through a 3×3 projective
 * matrix.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Analysis.Bricks;

public abstract class SampleWindowBase
{
    private Guid _id;
    private UpdateState _state;
    private List<TimedValue> _samples;
    private readonly double _ratioThreshold;

    public abstract bool ProlongationAllowed();
    protected abstract void RepairState();
    protected abstract void TrimWindow();

    protected List<TimedValue> Samples
    {
        get
        {
            if (_samples == null)
                _samples = new List<TimedValue>();
            return _samples;
        }
    }

    protected SampleWindowBase(double threshold)
    {
        _id = Guid.Empty;
        _ratioThreshold = threshold;
        // State stays Preparing until the first AddSample, and Id stays Guid.Empty until it is
        // set.
        _state = UpdateState.Preparing;
    }

    public Guid Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public UpdateState State
    {
        get { return _state; }
        protected set { _state = value; }
    }

    public double RatioThreshold
    {
        get { return _ratioThreshold; }
    }

    public void AddSample(TimedValue sample)
    {
        Samples.Add(sample);
        TrimWindow();
        RepairState();
    }
}

public abstract class LinearPredictor : SampleWindowBase
{
    private readonly TimeSpan _hayPeriod;
    private TimeSpan _timeExisting;

    protected LinearPredictor(double threshold, TimeSpan period)
        : base(threshold)
    {
        this._hayPeriod = period;
    }

    public override bool ProlongationAllowed()
    {
        if (_timeExisting >= _hayPeriod)
            return true;
        double period = _hayPeriod.TotalSeconds;
        double existing = _timeExisting.TotalSeconds;
        // Allowed when the uncovered share of the period is within the threshold. For example, a
        // 10 s period with 8 s counted and threshold 0.25 gives 0.2, so the result is true. The
        // early return also avoids dividing by a zero period.
        return (period - existing) / period <= RatioThreshold;
    }

    protected TimeSpan CurrentDuration
    {
        get { return _timeExisting; }
        set { _timeExisting = value; }
    }
    protected override void TrimWindow()
    {
        TimeSpan span = GetTotalDuration();
        if (span >= _hayPeriod)
            State = UpdateState.Ready;
        else
            State = UpdateState.Updating;
        if (span > _hayPeriod && Samples.Count > 1)
        {
            int max = Samples.Count - 1;
            // Removes samples from the front while the remaining durations still cover the period,
            // and always keeps at least one. For example, durations 2, 4, 4, 4 against 10 s drop
            // the 2 (leaving 12 s) and stop at the next 4, since only 8 s would remain.
            for (int i = 0; i < max; i++)
            {
                TimeSpan cut = Samples[0].Time;
                span -= cut;
                if (span >= _hayPeriod)
                    Samples.RemoveAt(0);
                else
                    break;
            }
        }
    }
    protected TimeSpan GetTotalDuration()
    {
        TimeSpan span = TimeSpan.Zero;
        for (int i = 0, max = Samples.Count; i < max; i++)
            span += Samples[i].Time;
        return span;
    }
}
public class ThresholdTimeWindow : LinearPredictor
{
    private readonly double minimalPassError;
    public ThresholdTimeWindow(double threshold, TimeSpan period, double minPassError)
        : base(threshold, period)
    {
        this.minimalPassError = minPassError;
    }
    protected override void RepairState()
    {
        CurrentDuration = TimeSpan.Zero;
        // Sums only the samples whose value is below minimalPassError, recomputed from scratch
        // after each trim.
        for (int i = 0, max = Samples.Count; i < max; i++)
        {
            if (Samples[i].Value < minimalPassError)
                CurrentDuration += Samples[i].Time;
        }
    }
}

public struct Homography
{
    public double M11;
    public double M12;
    public double M13;
    public double M21;
    public double M22;
    public double M23;
    public double M31;
    public double M32;
    public double M33;

    public Homography(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32,
        double m33)
    {
        M11 = m11;
        M12 = m12;
        M13 = m13;
        M21 = m21;
        M22 = m22;
        M23 = m23;
        M31 = m31;
        M32 = m32;
        M33 = m33;
    }

    public static Point Transform(Homography m, Point p)
    {
        double x = m.M11*p.X + m.M12*p.Y + m.M13;
        double y = m.M21*p.X + m.M22*p.Y + m.M23;
        double z = m.M31*p.X + m.M32*p.Y + m.M33;
        // Perspective division; a z of zero yields infinite or NaN coordinates.
        x = x/z;
        y = y/z;
        return new Point(x, y);
    }
}
