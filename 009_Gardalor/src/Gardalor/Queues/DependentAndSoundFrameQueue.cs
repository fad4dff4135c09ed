using System.Collections.Generic;
using System.Linq;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Queues
{
    /// <summary>
    /// A frame queue that keeps at most MaxSoundSize sound frames and MaxVideoSize video frames. When too many
    /// video frames wait, the oldest are dropped up to the next key frame, so no frame is left whose key frame
    /// went; when too many sound frames wait, the oldest are dropped down to half the limit. Dropped frames are
    /// disposed.
    /// </summary>
    public class DependentAndSoundFrameQueue : DataQueue<FrameRef>
    {
        public DependentAndSoundFrameQueue(int maxSoundSize, int maxVideoSize)
            : base(maxSoundSize > maxVideoSize ? maxVideoSize : maxSoundSize, null)
        {
            MaxSoundSize = maxSoundSize;
            MaxVideoSize = maxVideoSize;
        }

        public int MaxSoundSize { get; private set; }

        public int MaxVideoSize { get; set; }

        public int VideoFramesCount { get; private set; }

        public int SoundFramesCount { get; private set; }

        protected override bool _TryEnqueue(FrameRef data)
        {
            if (IsVideo(data))
                VideoFramesCount++;
            else
                SoundFramesCount++;
            return base._TryEnqueue(data);
        }

        protected override FrameRef _Dequeue()
        {
            var item = base._Dequeue();
            if (item != null)
            {
                if (IsVideo(item))
                    VideoFramesCount--;
                else
                    SoundFramesCount--;
            }
            return item;
        }

        protected override bool _Shrink()
        {
            var frames = new List<FrameRef>(Items);
            bool modified = false;
            bool soundEnough = SoundFramesCount <= MaxSoundSize;
            bool videoEnough = VideoFramesCount <= MaxVideoSize;
            int minSoundSize = MaxSoundSize / 2;
            for (int i = 0; i < frames.Count && !(soundEnough && videoEnough);)
            {
                var frame = frames[i];
                if (IsVideo(frame) && !videoEnough)
                {
                    // Drop from here up to the key frame after the next one that starts a group, so that
                    // what stays begins with a key frame.
                    int nextKey = NextKeyFrame(frames, i);
                    if (nextKey == i)
                        nextKey = NextKeyFrame(frames, i + 1);
                    if (nextKey == -1)
                    {
                        videoEnough = true;
                        continue;
                    }
                    for (int j = i; j < nextKey; )
                    {
                        if (!IsVideo(frames[j]))
                        {
                            j++;
                            continue;
                        }
                        frames[j].Dispose();
                        frames.RemoveAt(j);
                        nextKey--;
                        VideoFramesCount--;
                        modified = true;
                    }
                }
                else if (!IsVideo(frame) && !soundEnough)
                {
                    frame.Dispose();
                    frames.RemoveAt(i);
                    SoundFramesCount--;
                    modified = true;
                }
                else
                {
                    i++;
                }
                if (SoundFramesCount <= minSoundSize)
                    soundEnough = true;
                if (VideoFramesCount <= MaxVideoSize)
                    videoEnough = true;
            }
            if (modified)
                Items = new Queue<FrameRef>(frames);
            return modified;
        }

        private static bool IsVideo(FrameRef frame)
        {
            return frame.FrameWrapper.IsVideoFrame();
        }

        private static int NextKeyFrame(List<FrameRef> frames, int start)
        {
            for (int i = start; i < frames.Count; i++)
            {
                if (IsVideo(frames[i]) && frames[i].FrameWrapper.IsIFrame())
                    return i;
            }
            return -1;
        }
    }
}
