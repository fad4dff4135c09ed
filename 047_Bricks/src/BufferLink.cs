/*
 * Pairs a step handle with a pointer to a raw buffer.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct BufferLink
{
    public StepHandle Handle;
    public RawBuffer* Buffer;
}
