/*
 * Holds two 16-bit coordinates, X then Y, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ShortPair
{
    public Int16 X;
    public Int16 Y;
}
