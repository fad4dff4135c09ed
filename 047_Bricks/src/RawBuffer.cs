/*
 * Describes a byte buffer by a data pointer, a width and a height.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct RawBuffer
{
    public Byte* Data;
    public Int32 Width;
    public Int32 Height;
}
