/*
 * Groups an index holder, an image buffer and a direction sequence header.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct TripleRef
{
    public IndexHolder Origin;
    public ImageBuffer Target;
    public SequenceHeader Direction;
}
