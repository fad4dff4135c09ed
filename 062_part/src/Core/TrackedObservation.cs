using System;
using System.Drawing;
using Gardalor.Archiving.InteractiveSearch;

/// <summary>
/// One sighting of a tracked object: its box relative to the frame (0..1), when it was seen and,
/// when known, the index of its appearance.
/// </summary>
public class TrackedObservation
{
    public TrackedObservation(RectangleF bounds, DateTime timestamp, SearchableIndex index)
    {
        Bounds = bounds;
        Timestamp = timestamp;
        Index = index;
    }

    public RectangleF Bounds { get; private set; }
    public DateTime Timestamp { get; private set; }
    public SearchableIndex Index { get; private set; }
}

public static class ThresholdDefaults
{
    /// <summary>
    /// Largest descriptor distance of a match; the same value is the size penalty of boxes too
    /// different to match.
    /// </summary>
    public const double MatchThreshold = 0.15;
}
