using System;
using System.Windows;

/// <summary>One flow vector of a point, in pixels.</summary>
public struct FlowVector
{
    public double X;
    public double Y;
}

/// <summary>
/// Where and how the flow across the counting line is measured: the line (two points in fractions of the frame),
/// how many points along it, the size of one person (fractions of the frame) and the flow's sensitivity.
/// </summary>
public class FlowParameters
{
    public Point Point_1 { get; set; }

    public Point Point_2 { get; set; }

    public int NumPoints { get; set; }

    /// <summary>A person's box in fractions of the frame.</summary>
    public Size DesirableSize { get; set; }

    /// <summary>The line is used as drawn, on the whole frame, rather than on a strip cut out along it.</summary>
    public bool IsManual { get; set; }

    public double Sensitivity { get; set; }

    /// <summary>
    /// True while the flow can go on with these parameters after <paramref name="previous"/>: same line, points and
    /// sensitivity (false on the first call, when there is none).
    /// </summary>
    public bool IsSettingsChanged(FlowParameters previous)
    {
        return previous != null && previous.Point_1 == Point_1 && previous.Point_2 == Point_2
            && previous.NumPoints == NumPoints && previous.Sensitivity == Sensitivity && previous.IsManual == IsManual;
    }
}

/// <summary>Parameters of the patch-search flow: the line and the colour distance under which a patch is background.</summary>
public class SearchFlowSettings : FlowParameters
{
    public double BackgroundThreshold { get; set; }
}

/// <summary>Parameters of the dense flow.</summary>
public class FlowSettings : FlowParameters
{
}

/// <summary>
/// Measures the flow across the counting line between two frames: one value a point of the line, the motion across
/// it in pixels, positive along the line's normal (-dy, dx) (for a line drawn left to right, downwards in the
/// frame). A processor overrides one of the two methods; either can be called.
/// </summary>
public abstract class TrackProcessor
{
    public virtual double[] ComputeOpticalFlow(FlowParameters t, Gardalor.ImageData inputPrev, Gardalor.ImageData inputNext, Gardalor.Analysis.BackgroundImage backgrounds)
    {
        return ComputeSearchFlow(t, inputPrev, inputNext, backgrounds);
    }

    public virtual double[] ComputeSearchFlow(FlowParameters t, Gardalor.ImageData inputPrev, Gardalor.ImageData inputNext, Gardalor.Analysis.BackgroundImage backgrounds)
    {
        return ComputeOpticalFlow(t, inputPrev, inputNext, backgrounds);
    }
}
