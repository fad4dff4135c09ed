/*
 * Groups an index holder, an image buffer and two sequence headers, left and right.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct DualEdge
{
    public IndexHolder Origin;
    public ImageBuffer Target;
    public SequenceHeader Left;
    public SequenceHeader Right;
}
