/*
 * ContourIntersectionProcessor that builds its native block with
 * NativeBridge.CreateContourIntersectionProcessor from the options pointer and returns the handle
 * it fills.
 */
using System;

namespace Analysis.Bricks
{
	public class CVContourIntersectionProcessor : ContourIntersectionProcessor
	{
		protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt)
		{
			IntPtr blockPtr = IntPtr.Zero;
			NativeBridge.CreateContourIntersectionProcessor(ref blockPtr, (IdentityHolder*)opt);
			return blockPtr;
		}
	}
}
