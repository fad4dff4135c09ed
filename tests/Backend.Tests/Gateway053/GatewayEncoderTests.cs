using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.Frames;
using Gardalor.Frames.Video;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using TalroRel.Flv;
using TalroRel.FrameEncoders;
using Xunit;

namespace Backend.Tests.Gateway053
{
    /// <summary>What the gateway makes of a channel's frames: the JPEG encoders of mobile and site, the FLV tags.</summary>
    public class GatewayEncoderTests
    {
        /// <summary>
        /// Ten pictures of H.264 (Annex B, 160x120, made with Debian's libavcodec and x264): I B B P B B P B B P in stream
        /// order, the left half grey 40, the right half grey 210, a grey square moving along the top.
        /// </summary>
        internal static readonly byte[] HalvesH264 = Convert.FromBase64String(
            "AAAAAWdNQArsoUI/LgIgAAADACAAAAMCgeJEssAAAAABaOvjyyAAAAFliIQAT/7xm3wKUNnOKBxOBTf+y4AMv428J0/Ss3S+6EWOnK4LazK3MtV12thWTpXNs6gMa0eo8lAAEMBlLyGJAAAAAUGaI2xBD5wK5/mjnov/Rnz/6gA/P//wg9T5OGlPrC318+9yCY+wh7Tk63EFD1wWEQIBR7AAAAABQZ5BeIj/6TQF//xtbjSKV6mvs5l4o8kAAAABAZ5iakN/73dVJC5EWsm8bTOySAAAAAFBmmZJqEFomUwIf//6Fig+WlBqADPv/AaGl3k7W5kD/+CK2n4pcaPUBf//t0xc6aOrWoWYA7W8vjwlJoAUUQAAAAFBnoRFESw3/4J6DippVR5BtB8xAAAAAQGepWpDf189TgzjfmWLKlD0dq3BAAAAAUGaqUmoQWyZTAhv//4I+SynvvkANv//8G/a1ofl7ZCTWPhYlifPVKj+6RQCrNtNATMAAAABQZ7HRRUsN/9IHIqM5Ef5RADb///Bv2tZSd9SRYCmfd4QQ+1UCmu3QEAAAAABAZ7oakN/OFlOBZq6fKQ7gA==");

        /// <summary>The stream's pictures as a camera hands them: SPS and PPS of the key frame in its SpecInitData.</summary>
        private static RawFrame[] HalvesFrames()
        {
            var units = HalvesH264.Select((b, i) => i).Where(i => i + 3 < HalvesH264.Length && HalvesH264[i] == 0 && HalvesH264[i + 1] == 0 && HalvesH264[i + 2] == 1)
                .Concat(new[] { HalvesH264.Length }).ToArray();
            var spec = HalvesH264.Take(units[2]).ToArray();
            return Enumerable.Range(2, units.Length - 3).Select(k => (RawFrame)(k == 2
                ? new RawH264IFrame(new ReferencedBytes(HalvesH264.Skip(units[k]).Take(units[k + 1] - units[k]).ToArray()), spec)
                : new RawH264PFrame(new ReferencedBytes(HalvesH264.Skip(units[k]).Take(units[k + 1] - units[k]).ToArray())))).ToArray();
        }

        /// <summary>Grey 40 on the left and 210 on the right of the picture's middle row.</summary>
        internal static void AssertHalves(Bitmap picture)
        {
            Assert.InRange(picture.GetPixel(picture.Width / 4, picture.Height / 2).G, 20, 60);
            Assert.InRange(picture.GetPixel(3 * picture.Width / 4, picture.Height / 2).G, 190, 230);
        }

        [Fact]
        public void JpegEncoderDecodesEveryH264PictureBFramesToo()
        {
            var output = new DependentAndSoundFrameQueue(20, 10);
            using (var encoder = new ArchiveFrameEncoder(new FrameDecodingService(), 160, 120, 0, true, false, RotationModes.None, false))
            {
                encoder.AttachFrameQueue(Guid.NewGuid(), output, 0, false);
                var start = DateTime.UtcNow;
                var frames = HalvesFrames();
                for (int i = 0; i < frames.Length; i++)
                    encoder.VideoSourceQueue.Enqueue(Frame(frames[i], start.AddMilliseconds(100 * i)));

                // B-frames hold the decoder's pictures back by up to two frames: all the others come.
                int count = 0;
                FrameRef encoded;
                while (count < frames.Length - 2 && (encoded = output.Dequeue(10000)) != null)
                {
                    using (encoded)
                    {
                        var data = encoded.FrameWrapper.UndecodedRefData;
                        using (var result = new Bitmap(new MemoryStream(data.Buffer, data.Offset, data.Length)))
                        {
                            Assert.Equal(new Size(160, 120), result.Size);
                            AssertHalves(result);
                        }
                    }
                    count++;
                }
                Assert.Equal(frames.Length - 2, count);
                Assert.Equal(160, encoder.OriginalResolutionX);
            }
        }

        private static FrameRef Frame(RawFrame frame, DateTime time)
        {
            frame.TimeStamp = time;
            return new FrameRef(RawFrameWrapper.CreateFromRawFrame(frame), Guid.NewGuid());
        }

        [Fact]
        public void JpegEncoderTurnsThePictureAndFitsItIntoItsSize()
        {
            byte[] jpeg;
            using (var picture = new Bitmap(640, 480))
            using (var stream = new MemoryStream())
            {
                picture.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            var output = new DependentAndSoundFrameQueue(10, 10);
            using (var encoder = new ArchiveFrameEncoder(new FrameDecodingService(), 160, 120, 0, true, true, RotationModes.By90ClockwiseDegree, false))
            {
                encoder.AttachFrameQueue(Guid.NewGuid(), output, 0, false);
                encoder.VideoSourceQueue.Enqueue(Frame(new RawMJPEGFrame(new ReferencedBytes(jpeg)), DateTime.UtcNow));

                using (var encoded = output.Dequeue(10000))
                {
                    Assert.NotNull(encoded);
                    var data = encoded.FrameWrapper.UndecodedRefData;
                    using (var result = new Bitmap(new MemoryStream(data.Buffer, data.Offset, data.Length)))
                    {
                        // 640x480 turned is 480x640; fitted into 160x120 it is 90x120.
                        Assert.Equal(new Size(90, 120), result.Size);
                    }
                    Assert.Equal(640, encoder.OriginalResolutionX);
                }
            }
        }

        [Fact]
        public void FlvTagsCarryTheDecoderConfigurationAndLengthPrefixedUnitsOnAClockThatNeverGoesBack()
        {
            byte[] sps = { 0x67, 0x42, 0xC0, 0x1E, 0xDA, 0x02, 0x80 }, pps = { 0x68, 0xCE, 0x3C, 0x80 }, slice = { 0x65, 0x88, 0x84, 0x21 };
            var annexB = new byte[] { 0, 0, 0, 1 }.Concat(sps).Concat(new byte[] { 0, 0, 1 }).Concat(pps).ToArray();

            var config = McFlvWriter.GetAvcDecoderConfigurationRecord(annexB);
            Assert.Equal(9, config[0]);
            Assert.Equal(new byte[] { 0x17, 0, 0, 0, 0, 1, 0x42, 0xC0, 0x1E, 0xFF, 0xE1, 0, (byte)sps.Length }, config.Skip(11).Take(13).ToArray());

            var writer = new McFlvWriter(25, 1);
            var start = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);
            var frame = new ReferencedBytes(new byte[] { 0, 0, 0, 1 }.Concat(slice).ToArray());
            var first = writer.GetVideoTagBytes(frame, true, start);
            Assert.Equal(new byte[] { 0x17, 1, 0, 0, 0, 0, 0, 0, (byte)slice.Length }.Concat(slice), first.Skip(11).Take(9 + slice.Length));
            Assert.Equal(0, TagTime(first));
            Assert.Equal(40, TagTime(writer.GetVideoTagBytes(frame, false, start.AddMilliseconds(40))));
            // A frame from before the previous one (reverse playback) is placed one frame interval later.
            Assert.Equal(80, TagTime(writer.GetVideoTagBytes(frame, false, start)));
        }

        private static int TagTime(byte[] tag)
        {
            return tag[4] << 16 | tag[5] << 8 | tag[6] | tag[7] << 24;
        }
    }
}
