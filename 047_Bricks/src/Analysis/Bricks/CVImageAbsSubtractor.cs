/*
 * Creates the native image abs subtractor from options read as OperationType; BinaryProcessor
 * converts its results.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVImageAbsSubtractor : BinaryProcessor {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateImageAbsSubtractor(ref handle, (OperationType*)opt);
      return handle;
    }
  }
}
