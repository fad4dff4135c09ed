/*
 * Pairs a scored index with a shape matching method, in declared order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ShapeMatchParams
{
    public ScoredIndex Key;
    public Analysis.Bricks.ShapeMatchingMethod Method;
}
