/*
 * FloatImageUpdater that creates its native block with NativeBridge.CreateFloatImageUpdater,
 * reading the options pointer as FloatImageUpdaterOptions, and returns the filled handle.
 */
using System;
using System.Windows;

namespace Analysis.Bricks
{
	public sealed class CustomFloatImageUpdaterBlock : FloatImageUpdater<FloatImageUpdaterOptions>
	{
		protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt)
		{
			IntPtr blockPtr = IntPtr.Zero;
			NativeBridge.CreateFloatImageUpdater(ref blockPtr, (FloatImageUpdaterOptions*)opt);
			return blockPtr;
		}
	}
}
