/*
 * Keeps a bounded queue of worker results and trims media content without splitting key-frame
 * groups. _TryEnqueue records each item before the base enqueue, and _Shrink uses that record to
 * choose a strategy. Non-media items defer to the base shrink, and a media item that is not a key
 * frame never trims. A key frame trims a list copy of Items, dropping leading video one key-frame
 * group at a time and leading audio separately. Items is replaced only when something was removed.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.RawProcessors;

namespace Gardalor.ClientServer.RawProcessors.Queues
{
  /// <summary>
  /// Queue for enqueueing and shrinking IPC queue data 
  /// </summary>
  internal class RawHttpDataWorkerResultQueue : DataQueue<RawHttpDataWorker.WorkerResult>
  {
    /// <summary>
    /// Most recently enqueued item; _Shrink reads it to decide whether and how to trim.
    /// </summary>
    private RawHttpDataWorker.WorkerResult _lastEnqueuedData;

    /// <summary>
    /// Constructor for single queue
    /// </summary>
    /// <param name="maxItemsSize">Max queue size in bytes</param>
    /// <param name="needFullDecode">Do full decode with data recreation</param>
    /// <param name="isVisualizatorQueue">Is visualizator' queue or not</param>
    public RawHttpDataWorkerResultQueue(int maxItemsSize, bool needFullDecode = false, bool isVisualizatorQueue = false)
      : base(maxItemsSize, needFullDecode, isVisualizatorQueue)
    {
    }

    /// <summary>
    /// Constructor for group queue
    /// </summary>
    /// <param name="maxItemsSize">Max queue size in bytes</param>
    /// <param name="groupName">Queue group name</param>
    /// <param name="needFullDecode">Do full decode with data recreation</param>
    /// <param name="isVisualizatorQueue">Is visualizator' queue or not</param>
    public RawHttpDataWorkerResultQueue(int maxItemsSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
      : base(maxItemsSize, groupName, needFullDecode, isVisualizatorQueue)
    {
    }

    /// <summary>
    /// Constructor for group queue
    /// </summary>
    /// <param name="maxItemsSize">Max queue size in bytes</param>
    /// <param name="denyToEnqueueSize">Deny to enqueue lose frame data packets if size is exceeded the maximum</param>
    /// <param name="groupName">Queue group name</param>
    /// <param name="needFullDecode">Do full decode with data recreation</param>
    /// <param name="isVisualizatorQueue">Is visualizator' queue or not</param>
    public RawHttpDataWorkerResultQueue(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
      : base(maxItemsSize, denyToEnqueueSize, groupName, needFullDecode, isVisualizatorQueue)
    {
    }

    /// <summary>
    /// Enqueue a data
    /// </summary>
    /// <param name="data">Data to enqueue</param>
    /// <returns>Is data enqueued</returns>
    protected override bool _TryEnqueue(RawHttpDataWorker.WorkerResult data)
    {
      _lastEnqueuedData = data;
      return base._TryEnqueue(data);
    }

    /// <summary>
    /// Call this methods to remove queue data to be back to maximal size
    /// </summary>
    protected override bool _Shrink()
    {
      if (!_lastEnqueuedData.
        IsMediaContent())
        return base._Shrink();

      if (!_lastEnqueuedData.
        IsKeyFrame())
        return false;

      bool shrunk = false;
      // A list copy allows removal by index; it replaces Items only at the end.
      var frames = new List<RawHttpDataWorker.WorkerResult>(Items);

      bool audioFits =
        frames.Count(f => f.
          IsAudio()) <= MaxItemsSize;
      bool videoFits =
        frames.Count(f => f.
          IsVideo()) <= MaxItemsSize;

      // Audio over the limit is cut down to half of it. With MaxItemsSize 10 and 12 audio frames,
      // leading audio goes until 5 remain.
      int halfSize = MaxItemsSize / 2;

      // index moves on only when the current frame is kept; after a removal, the frame now at
      // index is examined.
      for (int index = 0; index < frames.Count && (!videoFits || !audioFits); /* no iterator */)
      {
        var frame = frames.ElementAt(index);
        if (frame != null && frame.
          IsVideo() && !videoFits)
        {
          int nextIndependentVideoFrameIndex = frames.
            FindNextIndependentFrameIndex(index);

          // With no key frame ahead, video trimming stops and the remaining video is kept.
          if (nextIndependentVideoFrameIndex == -1)
          {
            videoFits = true;
          }
          else if (nextIndependentVideoFrameIndex == index)
          {
            // The current frame is itself a key frame, so it goes only if a later key frame
            // exists. With MaxItemsSize 4 and K1 V V K2 V V, K1 is removed and the second index
            // drops from 3 to 2. The two V frames are then deleted, and [K2 V V] fits.
            int secondIndependentVideoFrameIndex = frames.
              FindNextIndependentFrameIndex(index + 1);
            if (secondIndependentVideoFrameIndex != -1)
            {
              frames.RemoveAt(index);
              shrunk = true;
              --secondIndependentVideoFrameIndex;
              DeleteIndependentFrames(index, secondIndependentVideoFrameIndex, frames);
            }
            else
            {
              // The only key frame left is kept, and video counts as fitting.
              videoFits = true;
            }
          }
          else
          {
            // The current frame precedes the next key frame, so the non-audio frames up to that
            // key frame are removed.
            shrunk |= DeleteIndependentFrames(index, nextIndependentVideoFrameIndex, frames);
          }
        }
        else if (frame != null && frame.
          IsAudio() && !audioFits)
        {
          frames.RemoveAt(index);
          shrunk = true;
        }
        else
        {
          ++index;
        }

        // Counts are recomputed after every step, so the loop ends as soon as both limits are met.
        if (frames.Count(f => f.
          IsAudio()) <=
          halfSize)
          audioFits = true;
        if (frames.Count(f => f.
          IsVideo()) <=
          MaxItemsSize)
          videoFits = true;
      }

      if (shrunk)
        Items = new Queue<RawHttpDataWorker.WorkerResult>(frames);
      return shrunk;
    }

    /// <summary>
    /// Removes each non-audio frame in [from, independentVideoFrameIndex), keeping audio and the
    /// frame at the end index. The end index drops on each removal so it keeps pointing at the same
    /// frame. Returns whether anything was removed.
    /// </summary>
    private bool DeleteIndependentFrames(int from, int independentVideoFrameIndex, List<RawHttpDataWorker.WorkerResult> framesList)
    {
      bool deleted = false;

      for (int index = from; index < independentVideoFrameIndex; /* no iterator */)
      {
        var frame = framesList.ElementAt(index);
        if (frame != null &&
              frame.
                IsAudio())
        {
          ++index;
        }
        else
        {
          framesList.RemoveAt(index);
          deleted = true;
          --independentVideoFrameIndex;
        }
      }

      return deleted;
    }
  }
}
