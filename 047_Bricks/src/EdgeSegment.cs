/*
 * Holds a pointer to a float point with an index and single-precision start and end values.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct EdgeSegment
{
    public FloatPoint* Segment;
    public Int32 Index;
    public Single Start;
    public Single End;
}
