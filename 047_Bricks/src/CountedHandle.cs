/*
 * Pairs a step handle with a 32-bit count, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct CountedHandle
{
    public StepHandle Handle;
    public Int32 Count;
}
