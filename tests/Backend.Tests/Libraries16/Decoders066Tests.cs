extern alias zenrario;

using System;
using System.Linq;
using CommonTools.DataQueue;
using Gardalor;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frames.Sound;
using Gardalor.Sound;
using Xunit;
using CpuSyncDistributor = zenrario::CpuSyncDistributor;
using DecodingRequest = zenrario::Gardalor.DecodingProviding.DecodingRequest;
using DecodingSink = zenrario::DecodingSink;

namespace Backend.Tests.Libraries16
{
    public class Decoders066Tests
    {
        // Frames made for these tests with Debian's libavcodec: a 64x48 picture, its left half grey 40 and its right
        // half grey 210 (MPEG-4 with its VOL header in front, H.264 with SPS/PPS in the stream); a 440 Hz tone at
        // 8 kHz as G.726 (32 kbit/s) and as MPEG audio (three frames).
        private const string Mpeg4Frame = "AAABsAEAAAG1iRMAAAEAAAABIADEjYgAzQIEBhRjAAABskxhdmM1OS4zNy4xMDAAAAGzABAHAAABthBgUYKdt/G238YGqbfxtt/G238bbfxtt/G238bbfxtt/G238bbfvw==";
        private const int Mpeg4VopOffset = 54;
        private const string H264Frame = "AAAAAWdCwArcR6EAAAMAAQAAAwAyjxIngAAAAAFozg/IAAABBgX//03cRem95tlIt5Ys2CDZI+7veDI2NCAtIGNvcmUgMTY0IHIzMDk1IGJhZWU0MDAgLSBILjI2NC9NUEVHLTQgQVZDIGNvZGVjIC0gQ29weWxlZnQgMjAwMy0yMDIyIC0gaHR0cDovL3d3dy52aWRlb2xhbi5vcmcveDI2NC5odG1sIC0gb3B0aW9uczogY2FiYWM9MCByZWY9MSBkZWJsb2NrPTA6MDowIGFuYWx5c2U9MDowIG1lPWRpYSBzdWJtZT0wIHBzeT0xIHBzeV9yZD0xLjAwOjAuMDAgbWl4ZWRfcmVmPTAgbWVfcmFuZ2U9MTYgY2hyb21hX21lPTEgdHJlbGxpcz0wIDh4OGRjdD0wIGNxbT0wIGRlYWR6b25lPTIxLDExIGZhc3RfcHNraXA9MSBjaHJvbWFfcXBfb2Zmc2V0PTAgdGhyZWFkcz0xIGxvb2thaGVhZF90aHJlYWRzPTEgc2xpY2VkX3RocmVhZHM9MCBucj0wIGRlY2ltYXRlPTEgaW50ZXJsYWNlZD0wIGJsdXJheV9jb21wYXQ9MCBjb25zdHJhaW5lZF9pbnRyYT0wIGJmcmFtZXM9MCB3ZWlnaHRwPTAga2V5aW50PTEga2V5aW50X21pbj0xIHNjZW5lY3V0PTAgaW50cmFfcmVmcmVzaD0wIHJjPWNyZiBtYnRyZWU9MCBjcmY9MjMuMCBxY29tcD0wLjYwIHFwbWluPTAgcXBtYXg9NjkgcXBzdGVwPTQgaXBfcmF0aW89MS40MCBhcT0wAIAAAAFliIQ6JigACMfJyYoAAmRSddddddddeA==";
        private const string G726Frame = "93d3d3+JmrvfJGVUQv26mrzfJFZUMv66mrzeJFVVM/66qbzeE1ZFMi7KqqvdEkZUQx/aqqvNEUZFQy/bqqrcH0VVQz/sqbvN0jVVQ0/syOzu0SJTRCHuu6u8/iNEUULvyurM7jE0QzH+68vN7E9FNF4vvLndzj9iReT9+ru+3TJFQyEszJ2/s/JTNv083azs5e9+Ph/7K+7fLmH0TP3eug==";
        // Two access units of AAC-LC (16 kHz, mono, configuration 0x1408) of a 440 Hz tone at half scale, 282 and 225 bytes.
        private const string AacUnits = "AP71rZQ2IV9C39t16/tn+3xPOXVcZe5EkktcklyS0eQkbuL8968/pF+u51FTtszy6WTuxLjbjbsrRz+Ubl+FzqJhduiZNbgQaadS0SIH9tzVMV5QHSPZPavFuKxV8xLSXcXdXF2VRzkWRndpxNhUuBmTZs2VFIVeGGHkwFscccZmQnwwwwcfHx8D39/cZPjMM/voD/x8B330B/4zB330A/xmDvvoD/x8B330A/xmDvv7g/x8BPv7g/j8BPv7g/x8BPv7g/x8Ae/oD/HwB76A/8fBk+/uD/HiZPv7g/w2E+/uR/j4Mn30Ef4+An39OY/x8BPv7g/x8B339xk+MwT76A/8fHl2++gH+Mwd94Qf4bGf3hOf4bGf3IH4AN41rVQ2IijPoRFoTJoU+aqv/9Wf//NOHidZWom6u7+3xpz1T/nrqavMH1L6j9S+o/gv0v9L/TGUYxlGMZRjN1OzdTtzXLc1sz00ACjOpKwAqAH9767zFn3mLPuJU7ZrLJSOdWWzTslIyTVs1ZMWdnZ2dnZ8e7J5pGeboAhISEnAkJCQkJCQkJCQmYqEvNpjDBLo6YJKu8wS0+EwTk80wRW/tHO2qOdtbXMNraLdbpjQifPNra2rW2oxttBKDa6/ZsiRinTQJRPtYCwxgRFhaQ3+0et2g1liqURpksETaiOA";
        private const string Mp3Frames = "/+NIxAA5Yv5wAVoYAUA6Acu+XLLloB0V0x1jqCJCIBC5BcgvAg4oIsRU6EstmWTLJlx23vJzgIIkaZVecWyenqfv2fXWdmGakWpqydeBdwvAg4po1yWZyt/3Lct/43b05hAAAAEocAEbuegABgb/XDgYAAIiIgAAAYGLd3cDAwAAEIiBAAAAwMDd3DgYGAAAAiIEAAADAwMW7hwMDAAAAEIgQAAAMDAxbu4GLAAAAREQIIAwMW7u7iwAAREREQW7u7u7iEAAAAAw8PDw8AAAAAAw8PDw8AAAAAAw8PDw8AAAAAAw8PDw8AAAAAAw8PDw8AAFAAFDpgkhIGE2FAYYYfxgqBWxGKvtEv//MLwM0w/BTzB9D4MSUV5+nRjrEf///+NIxC1CazJMGZ6oADHrKeMOwaE+DGIjUHO8UOMIYFA+HVaDIKCE8wXQ3zxysrMdULEDTkzA5pEQN/REDI6SA0ujANGpwgRbIqTJ4vS74GJCuBl4tgZaM4GExwBj8fAY/JAGCBOBiwWmTmKLJKf/AxYMwMAhoDD4eAw+JACAiBhQKgYUDICQQBg8HAYNCCK2V//4DgGBgYDgYGBIN0gMBgIDAYCDAoNkg2DQ6IG4gsi////E2hcKGKRXgxUHzDOiCoskhwoIcRRFy////tyqcIsX0y6WEUiGl5IcomS6LNIcRa9EeSFB6/9S//////////////++YACADGATgORgUIEUYDSAUGAkgXRgs4UIYZWFhGGsjvhjEvFQZPwOIGKP/+NIxDYXyKYoAd8AAITYYOeDtGB8gNJgH4EiYF8A2mApALpgFwAQ1J///p/////////////0VUxBTUUzLjEwMFVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV//q/rNAMmzAJQEwwFYCHMCZAojA/QQQwVwF9MJLCtjFNiJE6uv6JNgkGvTEYwi4wdADXHgW4g0nN3HGlmrfK";

        private static readonly DecodingSubscriberParams Bgr = new DecodingSubscriberParams(McPixelFormats.BGR24, IppScaleQuality.Linear, Int32Size.Empty);

        /// <summary>Grey 40 and 210 of the video range are 28 and 226 in BGR.</summary>
        private static void AssertHalves(byte[] bgr, int width, int stride, int height)
        {
            Assert.InRange(bgr[(height / 2) * stride + (width / 4) * 3 + 1], 20, 36);
            Assert.InRange(bgr[(height / 2) * stride + (3 * width / 4) * 3 + 1], 216, 236);
        }

        [Fact]
        public void Mpeg4_frame_is_decoded_to_bgr_through_the_decoder_service()
        {
            var frame = Convert.FromBase64String(Mpeg4Frame);
            var decoder = (VideoDecoderBase)new DecoderService().CreateDecoder(FrameDecoderTypes.FFmpegMpeg4Lav53, Bgr);
            Assert.Equal(0, decoder.InitializeWithSpec(frame.Take(Mpeg4VopOffset).ToArray()));   // the stream's VOL header
            Assert.True(decoder.IsReady);

            var required = VideoRequiredTypes.Image | VideoRequiredTypes.RawImageData;
            var decoded = new DecodedFrame2();
            var converted = new ConvertedFrame();
            Assert.True(decoder.TryDecodeFrame(new ReferencedBytes(frame), ref required, ref decoded, ref converted, Int32Size.Empty));

            Assert.Equal(VideoRequiredTypes.Image | VideoRequiredTypes.RawImageData, required);
            Assert.Equal(new Int32Size(64, 48), decoded.DisplaySize);
            Assert.Equal(McPixelFormats.YUV420P, decoded.PixelFormat);
            Assert.Equal(64 * 48 * 3 / 2, decoded.ImageData.Length);
            Assert.InRange(decoded.ImageData[24 * 64 + 10], 30, 50);     // Y plane
            Assert.InRange(decoded.ImageData[24 * 64 + 50], 200, 220);

            required = VideoRequiredTypes.Image;   // no raw planes: the picture is converted to BGR
            Assert.True(decoder.TryDecodeFrame(new ReferencedBytes(frame), ref required, ref decoded, ref converted, Int32Size.Empty));
            Assert.Equal(McPixelFormats.BGR24, converted.PixelFormat);
            Assert.Equal(64, converted.AlignedWidth);
            AssertHalves(converted.Data, 64, 64 * 3, 48);
            ((IDisposable)decoder).Dispose();
        }

        [Fact]
        public void H264_frame_is_decoded_and_copied_out_at_another_size()
        {
            var service = new DecoderService();
            Assert.Contains(FrameDecoderTypes.FFmpegH264Lav53, service.GetDecoderCatalog().DecoderTypes);
            var decoder = (FfmpegFrameDecoderAlt)service.CreateDecoderFromSource(new DecodingSource(FrameEncodingFormats.H264_I), Bgr);

            var required = VideoRequiredTypes.Image;
            var decoded = new DecodedFrame2();
            var converted = new ConvertedFrame();
            Assert.True(decoder.TryDecodeFrame(new ReferencedBytes(Convert.FromBase64String(H264Frame)), ref required, ref decoded, ref converted, Int32Size.Empty));
            AssertHalves(converted.Data, 64, 64 * 3, 48);

            byte[] picture = null;
            int number = 0;
            Assert.True(decoder.TryGetDecodedFrame(ref picture, ref number, new Int32Size(32, 24)));
            Assert.Equal(32 * 24 * 3, picture.Length);
            AssertHalves(picture, 32, 32 * 3, 24);
            Assert.True(decoder.TryGetDecodedFrame(ref picture, ref number, Int32Size.Empty));   // the size set last stays
            Assert.Equal(32 * 3, number);   // the stride

            Assert.False(decoder.TryDecodeFrame(new ReferencedBytes(new byte[] { 0, 0, 0, 1, 0x65, 1, 2, 3 }), ref required, ref decoded, ref converted, Int32Size.Empty));
            Assert.Throws<NotSupportedException>(() => service.CreateDecoder(FrameDecoderTypes.IntelH264Ipp61, Bgr));
            decoder.Dispose();
        }

        /// <summary>A channel as the distributor sees it: the frame queue that it attaches.</summary>
        private sealed class AttachedQueue : IRawFramesProvider
        {
            public IQueueWriter<FrameRef> Queue;

            public void AttachFrameQueue(ChannelStreamTypes streamType, Guid queueId, IQueueWriter<FrameRef> queue) => Queue = queue;

            public void DetachFrameQueue(ChannelStreamTypes streamType, Guid queueId) => Queue = null;
        }

        [Fact]
        public void Channel_h264_frame_reaches_the_consumer_as_bgr_through_the_servers_distributor()
        {
            var channel = new AttachedQueue();
            var sink = new DecodingSink(2);
            using (new CpuSyncDistributor(channel, ChannelStreamTypes.MainVideo, new DecodingRequest(Guid.NewGuid(), VideoRequiredTypes.Image, 2), sink))
            {
                var frame = new RawH264IFrame { UndecodedRefData = new ReferencedBytes(Convert.FromBase64String(H264Frame)), TimeStamp = new DateTime(2026, 1, 2) };
                channel.Queue.Enqueue(new FrameRef(RawFrameWrapper.CreateFromRawFrame(frame), Guid.NewGuid()));

                var image = sink.Take(20000);
                Assert.NotNull(image);
                Assert.Equal(64, image.Width);
                Assert.Equal(48, image.Height);
                Assert.Equal(new DateTime(2026, 1, 2), image.Timestamp);
                AssertHalves(image.Data, 64, image.Stride, 48);
            }
            Assert.Null(channel.Queue);   // detached when disposed
        }

        private static short[] Samples(byte[] pcm)
        {
            var samples = new short[pcm.Length / 2];
            Buffer.BlockCopy(pcm, 0, samples, 0, pcm.Length);
            return samples;
        }

        /// <summary>An RTP payload after RFC 3640: one AU header (13 bits of size, 3 of index) before the unit.</summary>
        private static byte[] RtpAac(byte[] unit, int declaredSize)
        {
            return new byte[] { 0, 16, (byte)(declaredSize >> 5), (byte)(declaredSize << 3) }.Concat(unit).ToArray();
        }

        [Fact]
        public void Aac_frames_plain_and_over_rtp_are_decoded_to_pcm()
        {
            var units = Convert.FromBase64String(AacUnits);
            byte[] first = units.Take(282).ToArray(), second = units.Skip(282).ToArray();
            var service = new DecoderService();

            using (var plain = service.CreateSoundDecoderFromFrame(new RawAACFrame(new ReferencedBytes(first), AACProfile.LC, 16000, 16, 1, 32000)))
            {
                plain.Decode(new RawAACFrame(new ReferencedBytes(first), AACProfile.LC, 16000, 16, 1, 32000));
                var tone = Samples(plain.Decode(new RawAACFrame(new ReferencedBytes(second), AACProfile.LC, 16000, 16, 1, 32000)));
                Assert.Equal(1024, tone.Length);
                Assert.True(tone.Max() > 10000 && tone.Min() < -10000);
            }

            var rtpFrame = new RawRTPAACFrame(new ReferencedBytes(RtpAac(first, first.Length)), 0x1408, 3, 3, 13, 32000);
            var rtp = service.CreateSoundDecoderFromFrame(rtpFrame);
            Assert.Equal(16000, rtp.SamplesPerSecond);    // from the stream's configuration
            Assert.Equal(1, rtp.Channels);
            rtp.Decode(rtpFrame);
            var rtpTone = Samples(rtp.Decode(new RawRTPAACFrame(new ReferencedBytes(RtpAac(second, second.Length)), 0x1408, 3, 3, 13, 32000)));
            Assert.True(rtpTone.Length == 1024 && rtpTone.Max() > 10000);
            Assert.Null(rtp.Decode(new RawRTPAACFrame(new ReferencedBytes(RtpAac(second, second.Length + 1)), 0x1408, 3, 3, 13, 32000)));   // a unit longer than the packet
            Assert.False(rtp.CanDecode(new RawAACFrame()));
            rtp.Dispose();
        }

        [Fact]
        public void Sound_frames_are_decoded_to_pcm_by_their_format()
        {
            var service = new DecoderService();
            using (var alaw = service.CreateSoundDecoderFromFrame(new RawG711AFrameEx(new ReferencedBytes(new byte[] { 0xD5, 0x55, 0xAA }), 8000)))
                Assert.Equal(new short[] { 8, -8, 32256 }, Samples(alaw.Decode(new RawG711AFrameEx(new ReferencedBytes(new byte[] { 0xD5, 0x55, 0xAA }), 8000))));

            var ulawFrame = new RawG711UFrame(new ReferencedBytes(new byte[] { 0xFF, 0x80, 0x00 }));
            var ulaw = service.CreateSoundDecoderFromFrame(ulawFrame);
            Assert.Equal(new short[] { 0, 32124, -32124 }, Samples(ulaw.Decode(ulawFrame)));

            var g726Frame = new RawG726Frame(new ReferencedBytes(Convert.FromBase64String(G726Frame)), 32000, GBitOrder.LittleEndian, 8000);
            var g726 = service.CreateSoundDecoderFromFrameEx(ulaw, g726Frame);     // another format: a new decoder
            Assert.NotSame(ulaw, g726);
            Assert.Same(g726, service.CreateSoundDecoderFromFrameEx(g726, g726Frame));
            var tone = Samples(g726.Decode(g726Frame));
            Assert.Equal(320, tone.Length);                                          // 4 bits a sample
            Assert.True(tone.Skip(80).Max() > 8000 && tone.Skip(80).Min() < -8000);  // the tone at half scale
            g726.Dispose();

            var mp3Bytes = Convert.FromBase64String(Mp3Frames);
            using (var mp3 = service.CreateSoundDecoderFromFrame(new RawMPEGAudioFrame(new ReferencedBytes(mp3Bytes.Take(288).ToArray()))))
            {
                short[] last = null;
                for (int i = 0; i < 3; i++)
                    last = Samples(mp3.Decode(new RawMPEGAudioFrame(new ReferencedBytes(mp3Bytes.Skip(288 * i).Take(288).ToArray()))));
                Assert.Equal(8000, mp3.SamplesPerSecond);
                Assert.Equal(1, mp3.Channels);
                Assert.Equal(576, last.Length);
                Assert.True(last.Max() > 8000);
            }

            Assert.Null(service.CreateSoundDecoderFromFrame(new RawG7221Frame()));   // no G.722.1 decoder here
            Assert.Null(service.CreateSoundDecoderFromFrame(new RawPCMFrame()));     // PCM needs none
        }
    }
}
