/*
 * Pairs a scored index with a 16-bit integer score.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ShortScore
{
    public ScoredIndex Index;
    public Int16 Score;
}
