/*
 * Pairs a frame index with a single-precision score, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ScoredIndex
{
    public FrameIndex Frame;
    public Single Score;
}
