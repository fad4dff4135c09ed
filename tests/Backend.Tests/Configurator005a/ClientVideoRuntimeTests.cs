using System;
using System.Collections.Generic;
using System.Threading;
using Backend.Tests.ClientServer009;
using Configurator;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.DecodedVideo;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The client side that the camera editors stand on: the live preview of a camera (the configurator's single
    /// real-time channel, decoded by the decoded-video provider that the viewers take their pictures from) and the
    /// plug-ins' commands to their analysts on the channels' servers (the client tool set, against 009's processor).
    /// </summary>
    public class ClientVideoRuntimeTests
    {
        private sealed class FixedConfig : ICommonConfigReader
        {
            public CommonConfig Config;

            public CommonConfig GetCommonConfig()
            {
                return Config;
            }
        }

        private static SecChannel AddChannel(CommonConfig config, Guid devTypeId, Guid serverId)
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), Name = "Gate", DevTypeId = devTypeId, ServerId = serverId };
            config.ChannelsConfig.SecChannels.Add(channel);
            config.ChannelsConfig.RootSecObject.channels.Add(channel);
            config.ChannelsBindings[channel.Id] = new ChannelBindings { ServerId = serverId };
            return channel;
        }

        [Fact]
        public void Preview_TheCamerasPicturesAreDecodedForTheViewerAndTheSameCameraKeepsItsChannel()
        {
            var camera = new TestCamera();
            var devTypeId = Guid.NewGuid();
            CameraServiceFactory.GetInstance().DevTypes[devTypeId] = new DevType_RegInfo { DeviceTypeGuid = devTypeId, GetCameraService = (p, s) => camera };
            var configReader = new FixedConfig();
            var previews = new ConfiguratorRtChannelProvider(new ChannelsConfigReader(configReader));
            var channelId = Guid.NewGuid();
            Assert.Null(previews.GetRealTimeCameraChannel(channelId));

            configReader.Config = new CommonConfig();
            var first = AddChannel(configReader.Config, devTypeId, Guid.NewGuid());
            var second = AddChannel(configReader.Config, devTypeId, Guid.NewGuid());
            var channel = previews.GetRealTimeCameraChannel(first.Id);
            Assert.Same(channel, previews.GetRealTimeCameraChannel(first.Id));
            Assert.Same(camera, channel.CameraService);

            var pictures = new List<ImageData>();
            var decoded = new ManualResetEventSlim(false);
            var provider = new DecodedVideoProvider(previews, new FrameDecodingService(), new DecoderService());
            using (provider.SubscribeVideo(first.Id, false, picture => { lock (pictures) pictures.Add(picture); decoded.Set(); }))
            {
                Assert.True(camera.StreamStarted.Wait(10000));
                using (new Timer(_ => camera.Emit(ChannelStreamTypes.MainVideo, Pictures.Mjpeg(DateTime.UtcNow)), null, 0, 50))
                    Assert.True(decoded.Wait(10000));
            }
            lock (pictures)
            {
                Assert.True(pictures[0].Width > 0 && pictures[0].Height > 0);
                Assert.Equal(24, pictures[0].BitsPerPixel);
            }
            // Another camera replaces the previewed one.
            var other = previews.GetRealTimeCameraChannel(second.Id);
            Assert.NotSame(channel, other);
            Assert.Equal(second.Id, other.ChDef.Id);
            Assert.False(previews.IsRealTimeCameraChannelExist(first.Id));
        }

        private static TestServer AnalystServer(out TestServerState analysts)
        {
            var server = new TestServer();
            analysts = new TestServerState();
            var authorizator = (IAuthorizator)server.Services[typeof(IAuthorizator)];
            server.Services[typeof(RequestValidator)] = new RequestValidator(authorizator, (IChannelsConfigReader)authorizator);
            server.Services[typeof(IChannelAnalyserProvider)] = analysts;
            server.States.State = ServerStates.Started;
            return server;
        }

        private static PluginClientToolSet ToolSet(CommonConfig config)
        {
            var reader = new FixedConfig { Config = config };
            CachedQuickLoginUserInfoRepository.SetQuickLoginUserInfo(new Credentials("127.0.0.1", 1, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword)));
            return new PluginClientToolSet(new ChannelToServerInfoProviderFactory(reader).GetChannelToServerInfoProvider(), null, reader, null, new ImageResizer());
        }

        [Fact]
        public void PluginCommand_ReachesTheAnalystOnTheChannelsServer()
        {
            TestServerState analysts;
            using (var server = AnalystServer(out analysts))
            {
                var config = new CommonConfig();
                var serverId = Guid.NewGuid();
                config.Servers.Add(new SecServer { Id = serverId, Name = "Main", Ip = "127.0.0.1", Port = server.Port });
                var channel = AddChannel(config, Guid.Empty, serverId);

                var results = ToolSet(config).SendChannelsCommand(Guid.NewGuid(), new List<Guid> { channel.Id }, "zoom");

                Assert.Equal("done: zoom", results[channel.Id]);
                Assert.Equal("zoom", analysts.LastCommand);
            }
        }

        [Fact]
        public void PluginCommand_ChannelsWithoutAServerOrWhoseServerFailsGetNull()
        {
            TestServerState analysts;
            using (var server = AnalystServer(out analysts))
            {
                var config = new CommonConfig();
                var reachable = Guid.NewGuid();
                var refusing = Guid.NewGuid();
                config.Servers.Add(new SecServer { Id = reachable, Name = "Main", Ip = "127.0.0.1", Port = server.Port });
                config.Servers.Add(new SecServer { Id = refusing, Name = "Gone", Ip = "127.0.0.1", Port = 1 });
                var served = AddChannel(config, Guid.Empty, reachable);
                var lost = AddChannel(config, Guid.Empty, refusing);
                var unbound = Guid.NewGuid();

                // Null: every channel of the configuration.
                var results = ToolSet(config).SendChannelsCommand(Guid.NewGuid(), null, "zoom");
                var some = ToolSet(config).SendChannelsCommand(Guid.NewGuid(), new List<Guid> { unbound }, "zoom");

                Assert.Equal("done: zoom", results[served.Id]);
                Assert.Null(results[lost.Id]);
                Assert.Equal(2, results.Count);
                Assert.Null(some[unbound]);
            }
        }
    }
}
