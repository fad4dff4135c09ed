/*
 * Groups a core reference, a pixel buffer label, a flag byte and a counted pointer.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ContourRecord
{
    public CoreRef Key;
    public PixelBuffer Label;
    public Byte Flag;
    public CountedPointer Tag;
}
