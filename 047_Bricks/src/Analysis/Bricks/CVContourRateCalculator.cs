/*
 * Creates the native contour rate calculator from options read as ShapeMatchParams, and wraps each
 * native result, read through the pointer as a TimestampedValue, in
 * SafeContourRateMeasuringOutputData.
 */
namespace Analysis.Bricks {
  using System;

  public sealed class CVContourRateCalculator : Processor<ShapeMatchParams, DoubleRecord,
    TimestampedValue> {
    protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt) {
      IntPtr handle = default(IntPtr);
      NativeBridge.CreateContourRateCalculator(ref handle, (ShapeMatchParams*)opt);
      return handle;
    }

    protected unsafe override SafeData<TimestampedValue> ConvertResult(HandleWrapper* resptr) {
      var res = (TimestampedValue*)resptr;
      return new SafeContourRateMeasuringOutputData(*res);
    }
  }
}
