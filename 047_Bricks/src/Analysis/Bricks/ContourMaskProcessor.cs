/*
 * Base for contour mask processors: the native result pointer is read as a BufferLink and its
 * value is wrapped in SafeContourMaskProcessorResult.
 */
namespace Analysis.Bricks {
  public abstract class ContourMaskProcessor : Processor<WeightedKey, IntRange,
    BufferLink> {
    protected ContourMaskProcessor() {
    }

    protected unsafe override SafeData<BufferLink> ConvertResult(HandleWrapper* resptr) {
      var result = (BufferLink*)resptr;

      return new SafeContourMaskProcessorResult(*result);
    }
  }
}
