using System;
using System.Runtime.InteropServices;

/// <summary>
/// One record of the engine's search result: the face's rectangle and the engine's index of it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct NativeFace
{
	public FaceBounds Bounds;

	public IntPtr Index;
}
