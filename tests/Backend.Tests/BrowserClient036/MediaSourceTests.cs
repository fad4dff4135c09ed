using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Windows.Media;
using SolveTro;
using SolveTro.Sound;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>The H.264 and G.711 parts of the stream, from the parsed parts to the samples the player gets.</summary>
    public class MediaSourceTests
    {
        private static BlockingCollection<MediaStreamSample> Samples(MediaStreamSource source)
        {
            var samples = new BlockingCollection<MediaStreamSample>();
            source.SampleCompleted += (o, a) => samples.Add(a.Sample);
            return samples;
        }

        private static byte[] Take(BlockingCollection<MediaStreamSample> samples, out long timestamp)
        {
            MediaStreamSample sample;
            Assert.True(samples.TryTake(out sample, 10000), "no sample");
            timestamp = sample.Timestamp;
            var bytes = new byte[sample.Count];
            sample.Stream.Position = sample.Offset;
            sample.Stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        [Fact]
        public void H264StreamOpensWithTheSpsResolutionAndFeedsFramesInOrder()
        {
            var query = Guid.NewGuid();
            var sps = BitWriter.Sps(66).Picture(120, 68, cropBottom: 4).U(1, 0).ToNal();
            var pFrame = new byte[] { 0, 0, 0, 1, 0x41, 0x9A, 0x02, 0x03 };
            var body = new StreamParts()
                .Part("video, h264, I-frame", sps, query)
                .Part("video, h264, P-frame", pFrame, query)
                .ToArray();

            // As the viewer's H.264 display does: an SPS (NAL type 7 after the start code) sets
            // the resolution, then every frame goes to the source.
            var parser = new MainParser(new MemoryStream(body));
            var source = new MelneDorMediaStreamSource();
            var opened = new ManualResetEvent(false);
            source.MediaOpened += (o, a) => opened.Set();
            var samples = Samples(source);
            source.Open();
            byte[] data;
            while ((data = parser.GetNextData()) != null)
            {
                if ((data[4] & 0x1F) == 7)
                {
                    var spsInfo = H264SpsHelper.Read(data);
                    source.SetResolution(spsInfo.Width, spsInfo.Height);
                }
                source.SetFrame(new FrameInfo { Frame = data, ContentType = parser.ContentType });
            }

            Assert.True(opened.WaitOne(10000));
            var attributes = Assert.Single(source.AvailableMediaStreams).MediaAttributes;
            Assert.Equal("H264", attributes[MediaStreamAttributeKeys.VideoFourCC]);
            Assert.Equal("1920", attributes[MediaStreamAttributeKeys.Width]);
            Assert.Equal("1080", attributes[MediaStreamAttributeKeys.Height]);

            long timestamp;
            source.RequestSample(MediaStreamType.Video);
            Assert.Equal(sps, Take(samples, out timestamp));
            source.RequestSample(MediaStreamType.Video);
            Assert.Equal(pFrame, Take(samples, out timestamp));
            source.Stop();
        }

        [Fact]
        public void G711FramesBecomeTimedPcmSamplesOnceTheQueueHoldsHalfASecond()
        {
            var source = new CallevelGorizontAudioMediaStreamSource();
            var samples = Samples(source);
            source.Open();
            Assert.Equal("01000100401F0000803E0000020010000000",
                         source.AvailableMediaStreams[0].MediaAttributes[MediaStreamAttributeKeys.CodecPrivateData]);

            // 160-byte frames are 20 ms each: the first sample waits for 25 of them.
            source.RequestSample(MediaStreamType.Audio);
            for (var i = 0; i < 24; i++)
                source.SetFrame(new SoundFrameInfo { Frame = Frame(i) });
            MediaStreamSample early;
            Assert.False(samples.TryTake(out early, 300));
            source.SetFrame(new SoundFrameInfo { Frame = Frame(24) });

            long timestamp;
            var pcm = Take(samples, out timestamp);
            Assert.Equal(320, pcm.Length);
            Assert.Equal(0, timestamp);
            Assert.Equal(new short[] { -32124, 32124, 0, 0, -16764 }, Pcm(pcm, 5));

            // The queue is back under 25 frames: the next sample waits for one more.
            source.RequestSample(MediaStreamType.Audio);
            Assert.False(samples.TryTake(out early, 300));
            source.SetFrame(new SoundFrameInfo { Frame = Frame(25) });
            // Frame 1 comes next: its last byte, μ-law 0x01, is -31100.
            Assert.Equal(-31100, BitConverter.ToInt16(Take(samples, out timestamp), 318));
            Assert.Equal(200000, timestamp);
        }

        /// <summary>μ-law bytes 0x00, 0x80, 0xFF, 0x7F, 0x0F, then silence; the last byte numbers the frame.</summary>
        private static byte[] Frame(int number)
        {
            var frame = new byte[160];
            for (var i = 0; i < frame.Length; i++)
                frame[i] = 0xFF;
            frame[0] = 0x00;
            frame[1] = 0x80;
            frame[2] = 0xFF;
            frame[3] = 0x7F;
            frame[4] = 0x0F;
            frame[159] = (byte)number;
            return frame;
        }

        private static short[] Pcm(byte[] bytes, int count)
        {
            var values = new short[count];
            for (var i = 0; i < count; i++)
                values[i] = BitConverter.ToInt16(bytes, 2 * i);
            return values;
        }
    }
}
