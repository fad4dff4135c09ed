/*
 * Creates the native color calculator from options read as MethodRecord, and wraps each native
 * result, read through the pointer as a ValueRecord, in SafeColorComparingOutputData.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVColorCalculator : Processor<MethodRecord, MultiBufferRecord,
    ValueRecord> {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateColorCalculator(ref handle, (MethodRecord*)opt);
      return handle;
    }

    protected unsafe override SafeData<ValueRecord> ConvertResult(HandleWrapper* resptr) {
      var res = (ValueRecord*)resptr;
      return new SafeColorComparingOutputData(*res);
    }
  }
}
