/*
 * Pairs a scored index with a single-precision weight, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct WeightedKey
{
    public ScoredIndex Key;
    public Single Weight;
}
