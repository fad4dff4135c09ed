using System;
using System.Threading;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.Frames.Sound;
using Gardalor.GUI.DecodedVideo;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using Xunit;

namespace Backend.Tests.Configurator005viewer
{
    /// <summary>
    /// The connection test's sound preview below the viewer (RtViewer.ApplyState turns it on): the camera's sound
    /// stream reaches the viewer's player as 16-bit little-endian PCM with the frame's rate and channels, which the
    /// player opens its device at.
    /// </summary>
    public class PreviewSoundTests
    {
        [Fact]
        public void Preview_TheCamerasSoundReachesThePlayerAsPcmWithItsRateAndChannels()
        {
            var camera = new TestCamera();
            var channel = new RealTimeCameraChannel(true, true) { ChannelId = Guid.NewGuid(), Name = "Gate", CameraService = camera };
            var provider = new DecodedVideoProvider(null, new FrameDecodingService(), new DecoderService());
            byte[] pcm = null;
            int rate = 0, channels = 0;
            var played = new ManualResetEventSlim(false);
            using (provider.SubscribeSound(channel, false, (bytes, frame) =>
            {
                pcm = new byte[bytes.Length];
                Buffer.BlockCopy(bytes.Buffer, bytes.Offset, pcm, 0, bytes.Length);
                rate = frame.SamplesPerSecond;
                channels = frame.Channels;
                played.Set();
            }))
            {
                Assert.True(camera.StreamStarted.Wait(10000));
                Assert.Contains(ChannelStreamTypes.MainSound, camera.Started);
                // Two big-endian stereo samples: 0x0102, 0x0304.
                var frameBytes = new ReferencedBytes(new byte[] { 1, 2, 3, 4 });
                using (new Timer(_ => camera.Emit(ChannelStreamTypes.MainSound,
                    new RawPCMFrame(frameBytes.CreateReferencedBytesCopy(), 16000, 16, 2, GBitOrder.BigEndian)), null, 0, 50))
                    Assert.True(played.Wait(10000));
            }
            Assert.Equal(new byte[] { 2, 1, 4, 3 }, pcm);
            Assert.Equal(16000, rate);
            Assert.Equal(2, channels);
        }
    }
}
