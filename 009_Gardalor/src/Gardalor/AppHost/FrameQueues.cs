using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Queues
{
    /// <summary>
    /// A queue of one video stream's frames that stays decodable: when it grows past its size, the oldest frames
    /// are dropped up to the next key frame (DependentAndSoundFrameQueue with no sound).
    /// </summary>
    public class DependentFrameQueue : DependentAndSoundFrameQueue
    {
        /// <param name="maxVideoSize">How many frames it holds.</param>
        /// <param name="maxSoundSize">How many sound frames it would hold (a video queue takes none).</param>
        /// <param name="needFullDecode">Unused: the queue always keeps whole groups of pictures.</param>
        public DependentFrameQueue(int maxVideoSize, int maxSoundSize, bool needFullDecode)
            : base(maxSoundSize, maxVideoSize)
        {
        }
    }

    /// <summary>A queue of one sound stream's frames: past its size, the oldest frames are dropped.</summary>
    public class SoundQueue : DataQueue<FrameRef>
    {
        /// <param name="maxItemsSize">How many frames it holds.</param>
        /// <param name="denyToEnqueueSize">When greater than zero, frames that come while it holds this many are refused.</param>
        /// <param name="needFullDecode">Unused, as in DependentFrameQueue.</param>
        public SoundQueue(int maxItemsSize, int denyToEnqueueSize, bool needFullDecode)
            : base(maxItemsSize, denyToEnqueueSize, null, needFullDecode)
        {
        }
    }
}
