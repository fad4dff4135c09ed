/*
 * Wraps a single 32-bit integer in a sequentially laid out struct.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct FrameIndex
{
    public Int32 Value;
}
