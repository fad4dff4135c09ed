/*
 * Groups an index holder, a pixel buffer and a one-byte tag.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct TaggedVertex
{
    public IndexHolder Origin;
    public PixelBuffer Target;
    public Byte Tag;
}
