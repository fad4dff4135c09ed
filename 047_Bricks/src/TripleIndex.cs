/*
 * Groups a core reference with two pixel buffers, first and second.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct TripleIndex
{
    public CoreRef Key;
    public PixelBuffer First;
    public PixelBuffer Second;
}
