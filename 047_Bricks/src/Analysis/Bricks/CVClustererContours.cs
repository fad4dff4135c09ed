/*
 * Clusterer whose native block comes from NativeBridge.CreateContourClusterer with the options
 * pointer; the filled handle is returned.
 */
using System;

namespace Analysis.Bricks
{
	public sealed class CVClustererContours: Clusterer
	{
		protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt)
		{
			IntPtr blockPtr = IntPtr.Zero;
			NativeBridge.CreateContourClusterer(ref blockPtr, (ScoredValue*)opt);
			return blockPtr;
		}
	}
}
