/*
 * Wraps a single opaque handle in a sequentially laid out struct.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct StepHandle
{
    public OpaqueHandle Handle;
}
