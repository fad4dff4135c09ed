/*
 * Creates the native contour calculator from options read as ApproximationSettings, and wraps each
 * native result, read through the pointer as a NodeLink, in SafeContourResult.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVContourCalculator : Processor<ApproximationSettings, ComplexRecord, NodeLink> {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateContourCalculator(ref handle, (ApproximationSettings*)opt);
      return handle;
    }

    protected unsafe override SafeData<NodeLink> ConvertResult(HandleWrapper* resptr) {
      var res = (NodeLink*)resptr;
      return new SafeContourResult(*res);
    }
  }
}
