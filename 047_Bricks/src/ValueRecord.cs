/*
 * Pairs a handle wrapper with a double-precision value, in declared order.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ValueRecord
{
    public HandleWrapper Key;
    public Double Value;
}
