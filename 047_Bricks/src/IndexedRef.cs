/*
 * Groups a handle wrapper, a pointer to a pointer point, and an index.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct IndexedRef
{
    public HandleWrapper Key;
    public PointerPoint* Ref;
    public Int32 Index;
}
