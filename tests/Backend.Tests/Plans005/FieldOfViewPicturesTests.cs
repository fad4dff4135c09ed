using System;
using System.Collections.Generic;
using System.Threading;
using Backend.Tests.ClientServer009;
using Configurator;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.GUI.DecodedVideo;
using Gardalor.GUI.PlansViewer.Providers;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.Plans;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Plans005
{
    /// <summary>
    /// The plans editor's live field of view of a camera (PlansImageEditor: FieldOfViewDisplayLogic.StartRealTime): the
    /// live-video provider takes the previewed camera's channel from the configurator's real-time channels, decodes it
    /// with the decoded-video provider that the editor registered, and hands each picture to the request's callback
    /// until the request is stopped.
    /// </summary>
    public class FieldOfViewPicturesTests
    {
        private sealed class FixedConfig : ICommonConfigReader
        {
            public CommonConfig Config;

            public CommonConfig GetCommonConfig()
            {
                return Config;
            }
        }

        [Fact]
        public void The_live_provider_hands_the_camera_s_pictures_to_the_request_until_it_is_stopped()
        {
            var camera = new TestCamera();
            var devTypeId = Guid.NewGuid();
            CameraServiceFactory.GetInstance().DevTypes[devTypeId] = new DevType_RegInfo { DeviceTypeGuid = devTypeId, GetCameraService = (p, s) => camera };
            var config = new CommonConfig();
            var channel = new SecChannel { Id = Guid.NewGuid(), Name = "Hall", DevTypeId = devTypeId, ServerId = Guid.NewGuid() };
            config.ChannelsConfig.SecChannels.Add(channel);
            config.ChannelsConfig.RootSecObject.channels.Add(channel);
            var previews = new ConfiguratorRtChannelProvider(new ChannelsConfigReader(new FixedConfig { Config = config }));
            var results = new List<GotPictureResult>();
            var got = new ManualResetEventSlim(false);
            using (var video = new DecodedVideoProvider(previews, new FrameDecodingService(), new DecoderService()))
            {
                DecodedVideoProviders.Register(video);
                var provider = new RtFieldOfViewPictureProvider(previews);
                var requestId = Guid.NewGuid();
                Assert.True(provider.IsPresentedOnChannel(channel));
                provider.GetPicturesAsync(null, r => { lock (results) results.Add(r); got.Set(); }, requestId, new[] { channel });
                Assert.True(camera.StreamStarted.Wait(10000));
                using (new Timer(_ => camera.Emit(ChannelStreamTypes.MainVideo, Pictures.Mjpeg(DateTime.UtcNow)), null, 0, 50))
                {
                    Assert.True(got.Wait(10000));
                    provider.StopGetPictures(requestId);
                    int stoppedAt;
                    lock (results)
                        stoppedAt = results.Count;
                    Thread.Sleep(500);
                    lock (results)
                        Assert.InRange(results.Count, stoppedAt, stoppedAt + 1);
                }
                DecodedVideoProviders.Register(null);
            }
            var first = results[0];
            Assert.Equal(channel.Id, first.ChannelId);
            Assert.Equal(RtFieldOfViewPictureProvider.PictureProviderId, first.ProviderId);
            Assert.True(first.ResultBitmap.Width > 0 && first.ResultBitmap.Height > 0);
        }
    }
}
