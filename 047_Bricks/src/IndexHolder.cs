/*
 * Wraps a single core reference in a sequentially laid out struct.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct IndexHolder
{
    public CoreRef Key;
}
