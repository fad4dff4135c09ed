/*
 * Groups a tracker handle, start and end vectors, maximum and minimum distances, a smoothing value
 * and a motion analysis mode, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct MotivalneNix
{
    public TrackerHandle Origin;
    public SingleVector StartPoint;
    public SingleVector EndPoint;
    public Double MaxDistance;
    public Double MinDistance;
    public Double Smoothing;
    public Analysis.Bricks.SODMotionAnalyseMode Mode;
}
