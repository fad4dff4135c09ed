/*
 * Pairs a scored index with an approximation mode and a contour selection, in declared field
 * order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ApproximationSettings
{
    public ScoredIndex Key;
    public Analysis.Bricks.ApproximationMode Approximation;
    public Analysis.Bricks.ContourSelect Contour;
}
