/*
 * Creates the native FastNlMeans denoising filter from options read as CoreWrapper, and wraps each
 * native result, read through the pointer as a HandlePointer, in SafeFilterResult.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVFastNlMeansDenoisingFilter : Processor<CoreWrapper, PairRef, HandlePointer> {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateFastNlMeansDenoisingFilter(ref handle, (CoreWrapper*)opt);
      return handle;
    }

    protected unsafe override SafeData<HandlePointer> ConvertResult(HandleWrapper* resptr) {
      var res = (HandlePointer*)resptr;

      return new SafeFilterResult(*res);
    }
  }
}
