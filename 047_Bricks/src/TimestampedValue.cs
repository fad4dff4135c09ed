/*
 * Pairs a handle wrapper with a double-precision timestamp, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct TimestampedValue
{
    public HandleWrapper Key;
    public Double Timestamp;
}
