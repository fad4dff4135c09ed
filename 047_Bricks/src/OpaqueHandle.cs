/*
 * Wraps a private 32-bit value that code outside the struct cannot read.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct OpaqueHandle
{
    private Int32 Value;
}
