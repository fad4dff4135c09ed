/*
 * Wraps a single 32-bit integer value in a sequentially laid out struct.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct RecordId
{
    public Int32 Value;
}
