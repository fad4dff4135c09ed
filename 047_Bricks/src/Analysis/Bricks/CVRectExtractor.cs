/*
 * Processor that creates its native rectangle-extractor block through NativeBridge and wraps each
 * native result in a SafeRectExtractorResult.
 */
using System;

namespace Analysis.Bricks
{
	public sealed class CVRectExtractor : Processor<ShortScore, ExtendedRecord, ElementLink>
	{
		protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt)
		{
			IntPtr blockPtr = IntPtr.Zero;
			NativeBridge.CreateRectExtractor(ref blockPtr, (ShortScore*)opt);
			return blockPtr;
		}

		protected override unsafe SafeData<ElementLink> ConvertResult(HandleWrapper* resptr)
		{
			// The result pointer is reinterpreted as an ElementLink, which is dereferenced and
			// passed by value to the wrapper.
			var result = (ElementLink*) resptr;
			return new SafeRectExtractorResult(*result);
		}
	}
}
