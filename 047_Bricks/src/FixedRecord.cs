/*
 * Fixes a 128-byte layout: Id at byte 0, Flag at byte 4, TrailingValue at byte 124; bytes between
 * stay unnamed.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 128)]
public struct FixedRecord
{
    [FieldOffset(0)]
    public Int32 Id;
    [FieldOffset(4)]
    public Byte Flag;
    [FieldOffset(124)]
    public Int32 TrailingValue;
}
