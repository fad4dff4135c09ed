using System;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.ConfigStorage027
{
    /// <summary>The /ptz route: the command that reaches the channel's camera, and the requests it refuses.</summary>
    [Collection("ConfigStorage027")]
    public class PtzTests
    {
        private readonly ConfigStorageServer _server;

        public PtzTests(ConfigStorageServer server)
        {
            _server = server;
        }

        /// <summary>A PTZ channel of this server, in the stored configuration and live with a camera of the given capabilities.</summary>
        private static (Guid, TestChannels.Camera) PtzChannel(PtzCapabilities capabilities)
        {
            var id = Guid.NewGuid();
            var config = ConfigStorageServer.StoredConfig();
            config.ChannelsConfig.AddChannel(config.ChannelsConfig.RootSecObject, new SecChannel { Id = id, Name = "Dome", IsPTZ = true, DevTypeId = ConfigStorageServer.CameraModelId });
            config.ChannelsBindings[id] = new ChannelBindings { ServerId = ConfigStorageServer.ServerId };
            new ServerConfigStorage().SaveSingleServerConfig(new SingleServerConfig(config));
            return (id, TestChannels.AddChannel(id, capabilities));
        }

        private static RawChannelCommand Next(TestChannels.Camera camera)
        {
            Assert.True(camera.Commands.TryTake(out var command, 5000), "no command reached the camera");
            return command;
        }

        [Fact]
        public void GoToPresetReachesTheCameraWithTheUsersPriority()
        {
            var (id, camera) = PtzChannel(new PtzCapabilities());
            var answer = _server.Send("GET", "/ptz/?channelid=" + id + "&command=GoToPreset&presetindex=0", "admin");

            Assert.Equal("OK", answer.Body);
            var command = (RawGoToPresetPtzCommand)Next(camera);
            Assert.Equal(1, command.PresetIndex);
            Assert.Equal(ConfigStorageServer.StoredConfig().Users.Find(u => u.Name == "admin").Id, command.PtzPriorityToken);
        }

        [Fact]
        public void ContinuousMoveNeedsTheCapabilityAndStopsAfterTheStopTimeout()
        {
            var (id, camera) = PtzChannel(new PtzCapabilities { SupportedContiniousMoveDirections = PanTiltDirection.Any });
            var answer = _server.Send("GET", "/ptz/?channelid=" + id + "&command=startmove&panspeed=3&tiltspeed=-2&stoptimeout=100", "admin");

            Assert.Equal("OK", answer.Body);
            Assert.IsType<GetCapabilitiesPtzCommand>(Next(camera));
            var move = (RawStartMovePtzCommand)Next(camera);
            Assert.Equal(3, move.PanSpeed);
            Assert.Equal(-2, move.TiltSpeed);
            Assert.IsType<RawStopPtzCommand>(Next(camera));

            var (fixedId, _) = PtzChannel(new PtzCapabilities { SupportedContiniousMoveDirections = PanTiltDirection.None });
            Assert.Equal("Camera does not support 'startmove' command",
                _server.Send("GET", "/ptz/?channelid=" + fixedId + "&command=startmove&panspeed=1&tiltspeed=1", "admin").Body);
        }

        [Fact]
        public void MalformedCommandsAreAnsweredWithTheReasonAndReachNoCamera()
        {
            var (id, camera) = PtzChannel(new PtzCapabilities());
            var channel = "/ptz/?channelid=" + id;
            Assert.Equal("Parameter 'command' is not presented", _server.Send("GET", channel, "admin").Body);
            Assert.Equal("unsupported or unknown command", _server.Send("GET", channel + "&command=spin", "admin").Body);
            Assert.Equal("zoomstep parameter is not presented ", _server.Send("GET", channel + "&command=zoom", "admin").Body);
            Assert.Equal("Error parsing index parameter", _server.Send("GET", channel + "&command=gotopreset&index=two", "admin").Body);
            Assert.Equal("Parameter \"ChannelId\" is absent", _server.Send("GET", "/ptz/?command=stop", "admin").Body);
            Assert.Equal("Channel is not found", _server.Send("GET", "/ptz/?channelid=" + Guid.NewGuid() + "&command=stop", "admin").Body);
            Assert.Equal(0, camera.Commands.Count);
        }

        [Fact]
        public void UsersWithoutPtzRightsAndChannelsWithoutPtzAreRefused()
        {
            var (id, camera) = PtzChannel(new PtzCapabilities());
            var config = ConfigStorageServer.StoredConfig();
            config.GetGroupById(ConfigStorageServer.OperatorGroupId).CanPTZ = false;
            config.ChannelsConfig.GetChannel(id).IsPTZ = false;
            new ServerConfigStorage().SaveSingleServerConfig(new SingleServerConfig(config));
            try
            {
                Assert.Equal("User is not allowed to access PTZ", _server.Send("GET", "/ptz/?channelid=" + id + "&command=stop", "operator").Body);
                Assert.Equal("PTZ is not switched on camera", _server.Send("GET", "/ptz/?channelid=" + id + "&command=stop", "admin").Body);
                Assert.Equal(0, camera.Commands.Count);
            }
            finally
            {
                config.GetGroupById(ConfigStorageServer.OperatorGroupId).CanPTZ = true;
                new ServerConfigStorage().SaveSingleServerConfig(new SingleServerConfig(config));
            }
        }
    }
}
