/*
 * Base for contour intersection processors: the native result pointer is read as a CountedIdentity
 * and its value is wrapped in SafeContourIntersectionProcessorResult.
 */
namespace Analysis.Bricks {
  public abstract class ContourIntersectionProcessor : Processor<IdentityHolder,
    TripleRecord,
    CountedIdentity> {
    protected ContourIntersectionProcessor() {
    }

    protected unsafe override SafeData<CountedIdentity> ConvertResult(HandleWrapper* resptr) {
      var result = (CountedIdentity*)resptr;

      return new SafeContourIntersectionProcessorResult(*result);
    }
  }
}
