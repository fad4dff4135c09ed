/*
 * Base for classification processors: the native result pointer is read as a CountedHandle2 and
 * its value is wrapped in SafeClassificationResult.
 */
namespace Analysis.Bricks {
  public abstract class ClassificationProcessor : Processor<TripleScore, ContourRecord,
    CountedHandle2> {
    protected ClassificationProcessor() {
    }

    protected unsafe override SafeData<CountedHandle2> ConvertResult(HandleWrapper* resptr) {
      var result = (CountedHandle2*)resptr;

      return new SafeClassificationResult(*result);
    }
  }
}
