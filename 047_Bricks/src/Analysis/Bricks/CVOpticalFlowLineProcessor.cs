/*
 * Creates the native optical flow line processor from options read as OpticalFlowLineInputData,
 * and wraps each native result, read through the pointer as a PointerRecord, in SafeOFLineResult.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVOpticalFlowLineProcessor : Processor<OpticalFlowLineInputData, RegionRecord,
    PointerRecord> {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateOpticalFlowLineProcessor(ref handle, (OpticalFlowLineInputData*)opt);
      return handle;
    }

    protected unsafe override SafeData<PointerRecord> ConvertResult(HandleWrapper* resptr) {
      var res = (PointerRecord*)resptr;

      return new SafeOFLineResult(*res);
    }
  }
}
