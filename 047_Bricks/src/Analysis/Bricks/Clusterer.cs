/*
 * Base for clusterers: the native result pointer is read as an IndexedRef and its value is wrapped
 * in SafeClustererResult.
 */
namespace Analysis.Bricks {
  public abstract class Clusterer : Processor<ScoredValue, TypedPair, IndexedRef> {
    protected Clusterer() {
    }

    protected unsafe override SafeData<IndexedRef> ConvertResult(HandleWrapper* resptr) {
      var result = (IndexedRef*)resptr;
      return new SafeClustererResult(*result);
    }
  }
}
