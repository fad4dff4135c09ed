using System;
using System.Collections.Concurrent;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.DecodingSystem;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Configurator005dist
{
    public class AsyncDistributorTests
    {
        private static Tuple<DecodedFrameStatus, IRawFrame> Next(BlockingCollection<Tuple<DecodedFrameStatus, IRawFrame>> received)
        {
            Tuple<DecodedFrameStatus, IRawFrame> item;
            Assert.True(received.TryTake(out item, 10000));
            return item;
        }

        [Fact]
        public void Channel_frames_reach_the_subscriber_decoded_on_the_distributors_thread()
        {
            var camera = new TestCamera();
            var received = new BlockingCollection<Tuple<DecodedFrameStatus, IRawFrame>>();
            using (var channel = new RealTimeCameraChannel(true, true) { ChannelId = Guid.NewGuid(), CameraService = camera })
            {
                IFrameDecodingService service = new FrameDecodingService();
                using (var distributor = service.CreateCpuAsyncDistributor(channel, ChannelStreamTypes.MainSound, new FrameDecodingOutput(Guid.NewGuid(), VideoRequiredTypes.Image, 1)))
                {
                    Action<DecodedFrameStatus, IRawFrame> callback = (status, frame) => received.Add(Tuple.Create(status, frame));
                    distributor.AddCpuCallback(callback);
                    Assert.Contains(ChannelStreamTypes.MainSound, camera.Started);

                    // mu-law 0x80 and 0x00 are the loudest positive and negative samples
                    var time = new DateTime(2026, 12, 14, 1, 0, 0);
                    camera.Emit(ChannelStreamTypes.MainSound, new RawG711UFrame { TimeStamp = time, UndecodedRefData = new ReferencedBytes(new byte[] { 0xFF, 0x80, 0x00 }) });
                    var sound = Next(received);
                    Assert.Equal(DecodedFrameStatus.Success, sound.Item1);
                    var samples = ((IRawSoundFrame)sound.Item2).Samples;
                    Assert.Equal(new short[] { 0, 32124, -32124 }, samples);
                    Assert.Equal(time, sound.Item2.TimeStamp);

                    // a format that this service does not decode is reported, not dropped
                    camera.Emit(ChannelStreamTypes.MainSound, new RawH264IFrame { TimeStamp = time, UndecodedRefData = new ReferencedBytes(new byte[] { 0, 0, 0, 1, 0x65 }) });
                    Assert.Equal(DecodedFrameStatus.NotDecoded, Next(received).Item1);

                    distributor.DeleteCallback(callback);
                    camera.Emit(ChannelStreamTypes.MainSound, new RawG711UFrame { TimeStamp = time, UndecodedRefData = new ReferencedBytes(new byte[] { 0xFF }) });
                    Tuple<DecodedFrameStatus, IRawFrame> late;
                    Assert.False(received.TryTake(out late, 1000));
                }
                Assert.DoesNotContain(ChannelStreamTypes.MainSound, camera.Started);   // detached: the unused stream stops
            }
        }

        [Fact]
        public void Mjpeg_picture_reaches_the_plugin_host_as_bgr_pixels()
        {
            var camera = new TestCamera();
            var received = new BlockingCollection<Tuple<DecodedFrameStatus, IRawFrame>>();
            using (var channel = new RealTimeCameraChannel(true, true) { ChannelId = Guid.NewGuid(), CameraService = camera })
            using (var distributor = new FrameDecodingService().CreateCpuAsyncDistributor(channel, ChannelStreamTypes.MainVideo, new FrameDecodingOutput(Guid.NewGuid(), VideoRequiredTypes.Image, 1)))
            {
                distributor.AddCpuCallback((status, frame) => received.Add(Tuple.Create(status, frame)));
                camera.Emit(ChannelStreamTypes.MainVideo, Pictures.Mjpeg(DateTime.UtcNow));
                var picture = Next(received);
                Assert.Equal(DecodedFrameStatus.Success, picture.Item1);
                var blocked = (IRawBlockedFrame)picture.Item2;
                // read as the settings host hands them on: width, height, stride, pixels, bits per pixel
                Assert.Equal(32, blocked.ChannelId);
                Assert.Equal(16, blocked.FrameType);
                Assert.Equal(32 * 3, blocked.TimeStampMs);
                Assert.Equal(32 * 3 * 16, blocked.FrameId.SequenceNumber.Length);
                Assert.Equal(24, blocked.FrameDataType.GetFrameDataType());
            }
        }
    }
}
