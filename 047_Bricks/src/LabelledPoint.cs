/*
 * Pairs a short point label with a position of two 16-bit coordinates.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct LabelledPoint
{
    public ShortPoint Label;
    public ShortPair Position;
}
