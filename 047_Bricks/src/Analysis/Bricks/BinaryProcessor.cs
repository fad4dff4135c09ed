/*
 * Base for native processors whose result pointer is read as a BufferHandle and wrapped in
 * SafeImageOperationResult.
 */
namespace Analysis.Bricks {
  public abstract class BinaryProcessor : Processor<OperationType, TripleIndex, BufferHandle> {
    protected BinaryProcessor() {
    }

    protected unsafe override SafeData<BufferHandle> ConvertResult(HandleWrapper* resptr) {
      var result = (BufferHandle*)resptr;

      return new SafeImageOperationResult(*result);
    }
  }
}
