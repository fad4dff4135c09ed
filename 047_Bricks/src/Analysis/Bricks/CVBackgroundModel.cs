/*
 * Creates the native background model from options read as BackgroundSettings and returns the
 * handle it fills in.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVBackgroundModel : Background {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateBackgroundModel(ref handle, (BackgroundSettings*)opt);
      return handle;
    }
  }
}
