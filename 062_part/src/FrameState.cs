/*
 * Bundles one frame's source, number, tracking context and detected regions.
 */
using System.Collections.Generic;

public struct FrameState
{
    public FrameSource FrameSource;

    public int FrameNumber;

    public TrackingState Context;

    public List<Region> Detections;
}
