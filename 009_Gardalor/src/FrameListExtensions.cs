/*
 * Scans a frame collection from a start position and returns the index of the first non-null key
 * frame, or -1 when none remains.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.RawProcessors;

internal static class FrameListExtensions
{
  public static int FindNextIndependentFrameIndex(this ICollection<RawHttpDataWorker.WorkerResult>
    frames, int startIndex)
  {
    for (int index = startIndex; index < frames.Count; ++index)
    {
      var item = frames.ElementAt(index);
      if (item != null &&
          item.
            IsKeyFrame())
        return index;
    }
    return -1;
  }
}
