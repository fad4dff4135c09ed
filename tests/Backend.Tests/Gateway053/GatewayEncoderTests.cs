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
