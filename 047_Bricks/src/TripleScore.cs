/*
 * Pairs a scored index with three double-precision values, A, B and C.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct TripleScore
{
    public ScoredIndex Key;
    public Double ValueA;
    public Double ValueB;
    public Double ValueC;
}
