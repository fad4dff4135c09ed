/*
 * Creates the native contour mask processor from options read as WeightedKey; ContourMaskProcessor
 * converts its results.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVContourMaskProcessor : ContourMaskProcessor {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateContourMaskProcessor(ref handle, (WeightedKey*)opt);
      return handle;
    }
  }
}
