/*
 * Pairs a double-precision weight with a gradient sample, weight first.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct WeightedValue
{
    public Double Weight;
    public GradientSample Value;
}
