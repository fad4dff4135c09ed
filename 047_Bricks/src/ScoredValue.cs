/*
 * Pairs a scored index with a second, separate single-precision score.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ScoredValue
{
    public ScoredIndex Index;
    public Single Score;
}
