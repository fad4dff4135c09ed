/*
 * Pairs a handle wrapper with a pointer to an edge segment.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct NodeLink
{
    public HandleWrapper Key;
    public EdgeSegment* Node;
}
