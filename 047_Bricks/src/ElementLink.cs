/*
 * Pairs a handle wrapper with a pointer to a pixel buffer.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ElementLink
{
    public HandleWrapper Source;
    public PixelBuffer* Target;
}
