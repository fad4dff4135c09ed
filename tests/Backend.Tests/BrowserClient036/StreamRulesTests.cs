using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using SolveTro;
using SolveTro.Sound;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>How the media sources keep their queues short.</summary>
    public class StreamRulesTests
    {
        private static FrameInfo H264(bool key, int number)
        {
            return new FrameInfo { Frame = new[] { (byte)number }, ContentType = key ? "video, h264, I-frame" : "video, h264, P-frame" };
        }

        [Fact]
        public void LongH264QueueIsCutToStartAtTheThirdLastKeyFrame()
        {
            var queue = new Queue<FrameInfo>();
            for (var i = 0; i < 25; i++)
                queue.Enqueue(H264(i % 5 == 0, i));
            queue.ShrinkQueue();
            Assert.Equal(Enumerable.Range(10, 15), queue.Select(f => (int)f.Frame[0]));

            var shortQueue = new Queue<FrameInfo>(Enumerable.Range(0, 20).Select(i => H264(i % 2 == 0, i)));
            shortQueue.ShrinkQueue();
            Assert.Equal(20, shortQueue.Count);
        }

        [Fact]
        public void SoundBacklogOverOneSecondIsDroppedToHalfASecond()
        {
            var source = new CallevelGorizontAudioMediaStreamSource();
            var samples = new BlockingCollection<MediaStreamSample>();
            source.SampleCompleted += (o, a) => samples.Add(a.Sample);
            source.Open();
            for (var i = 0; i < 60; i++)
            {
                var frame = new byte[160];
                frame[0] = (byte)i;
                source.SetFrame(new SoundFrameInfo { Frame = frame });
            }

            // Frame 0 is taken, then frames 1 to 33 go until 26 are left; 33 is played.
            foreach (var expected in new[] { 33, 34 })
            {
                source.RequestSample(MediaStreamType.Audio);
                MediaStreamSample sample;
                Assert.True(samples.TryTake(out sample, 10000));
                var pcm = new byte[2];
                sample.Stream.Position = 0;
                sample.Stream.Read(pcm, 0, 2);
                Assert.Equal(MuLawDecoder.MuLawDecode((byte)expected), BitConverter.ToInt16(pcm, 0));
            }
        }

        [Fact]
        public void BufferStartedRightAfterStopShowsFramesAgain()
        {
            var shown = new BlockingCollection<FrameInfo>();
            var buffer = new SolveTro.FrameBuffer();
            buffer.SetPicture += shown.Add;
            buffer.Start();
            buffer.Stop();
            buffer.Start();
            var frame = new FrameInfo { Frame = new byte[1] };
            buffer.Add(frame);

            FrameInfo taken;
            Assert.True(shown.TryTake(out taken, 5000));
            Assert.Same(frame, taken);
            buffer.Stop();
        }
    }
}
