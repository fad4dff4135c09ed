using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Gateway053
{
    /// <summary>One gateway for the route tests, started as the README starts it; its main server is not running.</summary>
    public class GatewayFixture : IDisposable
    {
        public readonly GatewayConfig Data = new GatewayConfig();
        public readonly RunningGateway Gateway;

        /// <summary>A channel that no video test asks for, so its streams stay stopped.</summary>
        public readonly Guid IdleChannelId = Guid.NewGuid();

        public GatewayFixture()
        {
            Data.AddChannel(IdleChannelId, "Idle camera");
            Data.Config.ChannelsConfig.SecChannels[0].MainStreamSettings.StreamFormat = VideoStreamFormats.H264;
            Gateway = new RunningGateway(Data.Config, Data.ServerId);
        }

        public void Dispose()
        {
            Gateway.Dispose();
        }
    }

    [CollectionDefinition("Gateway053")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }

    /// <summary>
    /// Each route of the gateway, through its NetworkServer and handler: a request in, the answer out. The channel's
    /// main server is not running, so the video routes show what a client gets while the server is unreachable.
    /// </summary>
    [Collection("Gateway053")]
    public class GatewayRouteTests
    {
        private readonly GatewayFixture _fixture;

        public GatewayRouteTests(GatewayFixture fixture)
        {
            _fixture = fixture;
        }

        private RunningGateway Gateway => _fixture.Gateway;

        private string Channel => "channelid=" + _fixture.Data.ChannelId + "&" + GatewayConfig.Credentials;

        private static string Text(HttpWebResponse response) => Encoding.UTF8.GetString(RunningGateway.ReadAll(response));

        [Fact]
        public void CrossDomainPolicyIsServedWithoutCredentials()
        {
            using (var response = Gateway.Get("/crossdomain.xml"))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("<allow-access-from domain=\"*\" />", Text(response));
            }
        }

        [Fact]
        public void VideoRoutesRefuseRequestsWithoutCredentials()
        {
            using (var response = Gateway.Get("/video?channelid=" + _fixture.Data.ChannelId))
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public void VideoRouteAnswersAnUnknownChannelWithAnError()
        {
            using (var response = Gateway.Get("/video?channelid=" + Guid.NewGuid() + "&" + GatewayConfig.Credentials))
            {
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Contains("is not found", Text(response));
            }
        }

        [Fact]
        public void ChannelStatusReportsTheConfiguredChannelAsKnownAndAnUnknownOneAsMissing()
        {
            var unknown = Guid.NewGuid();
            var body = Encoding.UTF8.GetBytes("[\"" + _fixture.IdleChannelId + "\",\"" + unknown + "\"]");
            var answer = Text(Gateway.Post("/channelstatus?" + GatewayConfig.Credentials, body, "application/json"));

            Assert.Contains("ChannelId=\"" + _fixture.IdleChannelId + "\" IsRecording=\"false\" IsExist=\"true\" IsConError=\"false\"", answer);
            Assert.Contains("ChannelId=\"" + unknown + "\" IsRecording=\"false\" IsExist=\"false\" IsConError=\"true\"", answer);
        }

        [Fact]
        public void EventsStreamSendsKeepAlivePartsWhileTheServerSendsNoEvents()
        {
            using (var response = Gateway.Get("/events?" + Channel))
            using (var stream = response.GetResponseStream())
            {
                Assert.Equal("multipart/x-mixed-replace; boundary=--myboundary", response.ContentType);
                var buffer = new byte[64];
                int read = 0;
                while (read < 30)
                    read += stream.Read(buffer, read, buffer.Length - read);
                Assert.StartsWith("--myboundary\r\nContent-Type: image/jpeg", Encoding.ASCII.GetString(buffer, 0, read));
            }
        }

        [Fact]
        public void ArchiveFragmentsFailWhileTheServerIsUnreachable()
        {
            using (var response = Gateway.Get("/archivefragments?" + Channel + "&fromtime=01.12.2026%200:00:00.000&totime=02.12.2026%200:00:00.000"))
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        }

        [Fact]
        public void ArchiveFragmentsRefuseAMalformedTime()
        {
            using (var response = Gateway.Get("/archivefragments?" + Channel + "&fromtime=yesterday&totime=02.12.2026%200:00:00"))
            {
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Contains("fromtime", Text(response));
            }
        }

        [Fact]
        public void VideoStreamEndsWithoutFramesWhenTheServerIsUnreachable()
        {
            using (var response = Gateway.Get("/video?" + Channel))
            {
                Assert.Equal("multipart/x-mixed-replace; boundary=--myboundary", response.ContentType);
                Assert.Empty(RunningGateway.ReadAll(response));
            }
        }

        [Fact]
        public void MobileStreamEndsWithoutFramesWhenTheServerIsUnreachable()
        {
            using (var response = Gateway.Get("/mobile?" + Channel + "&withcontenttype=true"))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/jpeg", response.ContentType);
                Assert.Empty(RunningGateway.ReadAll(response));
            }
        }

        [Fact]
        public void SiteAnswersNoPictureWhenNoFrameCameInTime()
        {
            using (var response = Gateway.Get("/site?" + Channel))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Empty(RunningGateway.ReadAll(response));
            }
        }

        [Fact]
        public void FlvSendsItsHeaderAndMetadataThenEndsWithoutFrames()
        {
            using (var response = Gateway.Get("/flv?" + Channel))
            {
                Assert.Equal("video/x-flv; charset=utf-8", response.ContentType);
                var bytes = RunningGateway.ReadAll(response);
                Assert.Equal("FLV", Encoding.ASCII.GetString(bytes, 0, 3));
                // The header, then one script tag (onMetaData), then nothing.
                Assert.Equal(18, bytes[13]);
                Assert.Contains("onMetaData", Encoding.ASCII.GetString(bytes));
            }
        }

        [Fact]
        public void HlsSessionGivesItsPlaylistNameAndAnEmptyPlaylistWhileNoVideoCame()
        {
            var name = Text(Gateway.Get("/hls/?" + Channel));
            Assert.Matches("^[0-9a-f]{32}\\.m3u8$", name);
            // A player asks for the playlist by its name alone, with HTTP Basic credentials.
            using (var response = Gateway.Get("/hls/" + name, basicAuth: true))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Empty(RunningGateway.ReadAll(response));
            }
        }

        [Fact]
        public void SetNewConfigRequestMakesTheGatewayTakeTheNewBackupConfig()
        {
            var added = Guid.NewGuid();
            _fixture.Data.AddChannel(added, "Camera 2");
            _fixture.Data.Config.RevId = Guid.NewGuid();
            RunningGateway.WriteBackupConfig(_fixture.Data.Config);
            var request = new GatewayApplyCommonConfigRequest("http://127.0.0.1:" + Gateway.Port + "/");
            var answer = RunningGateway.ReadAll(Gateway.Post("/", SerializationHelper.Serialize(request)));

            // The gateway applies the new config, then opens its info channel to the main server, which is not
            // running: the answer is that failure, in one frame (length, serialized exception).
            Assert.Equal(answer.Length - 4, BitConverter.ToInt32(answer, 0));
            Assert.IsType<System.Net.Sockets.SocketException>(SerializationHelper.Deserialize(answer.Skip(4).ToArray()));

            var body = Encoding.UTF8.GetBytes("[\"" + added + "\"]");
            Assert.Contains("IsExist=\"true\"", Text(Gateway.Post("/channelstatus?" + GatewayConfig.Credentials, body, "application/json")));
        }
    }
}
