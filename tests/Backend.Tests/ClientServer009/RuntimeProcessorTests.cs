using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Frames;
using Gardalor.Monitoring;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    /// <summary>The processors over the live and archive runtime, through the dispatcher as the server joins them.</summary>
    [Collection("ServerContext009")]
    public class RuntimeProcessorTests
    {
        private static readonly Guid ChannelId = Guid.NewGuid();
        private static readonly DateTime Start = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>A server with one channel (Gate) of this server, its live channel, its archive of three pictures a second apart.</summary>
        private static TestServer CreateServer(out TestChannels channels, out TestServerState state)
        {
            var server = new TestServer();
            var channel = new SecChannel { Id = ChannelId, Name = "Gate", ServerId = ServerContext.GetServerId() };
            server.Config.ChannelsConfig.SecChannels.Add(channel);
            server.Config.ChannelsConfig.RootSecObject.channels.Add(channel);
            server.Config.ChannelsBindings[ChannelId] = new ChannelBindings { ServerId = channel.ServerId };
            server.Config.Servers.Add(new SecServer { Id = ServerContext.GetServerId(), Name = "Main" });
            channels = new TestChannels(ChannelId);
            state = new TestServerState();
            var authorizator = (IAuthorizator)server.Services[typeof(IAuthorizator)];
            server.Services[typeof(RequestValidator)] = new RequestValidator(authorizator, (IChannelsConfigReader)authorizator);
            server.Services[typeof(IRtChannelsProvider)] = channels;
            server.Services[typeof(IChannelAnalyserProvider)] = state;
            server.Services[typeof(IStatusProbe)] = state;
            server.Services[typeof(IServerReserving)] = state;
            server.Services[typeof(IpDevicePackInfo)] = new IpDevicePackInfo { Version = new Version(3, 1) };
            server.Services[typeof(ISingleServerConfigReader)] = new TestSingleServerConfig(server);
            server.Services[typeof(IDisabledFeaturesInfo)] = new Gardalor.ClientServer.DisabledFeaturesInfo();
            server.Services[typeof(IVideoServerProvider)] = new VideoServerProvider();
            server.Services[typeof(FrameDecodingService)] = new FrameDecodingService();
            server.Services[typeof(ArchiveFramesReceiverFactory)] = new ArchiveFramesReceiverFactory();
            server.Services[typeof(IMultiServerConfigReader)] = new MultiServerConfigReader(new ConfigOf(server));
            ServerContext.Initialize(ServerContext.GetServerId(), server.States);
            ServerContext.RtChannels = channels;
            ServerContext.Archive = new TestArchive(ChannelId, Enumerable.Range(0, 3).Select(i => (RawFrame)Pictures.Mjpeg(Start.AddSeconds(i))));
            ServerContext.LicenseParameters = null;
            LicenseCheckHelper.LicenseId = null;
            return server;
        }

        [Fact]
        public void LiveFramesOfTheChannelReachTheProxyClientAndTheStreamStopsWhenItLeaves()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                // Tests begin behind the licence check: the server has passed it.
                server.States.State = ServerStates.Started;
                var request = new ProxyRequest(server.Url, ChannelId, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), Guid.NewGuid(), true, false);
                using (channels.FeedPictures(20))
                {
                    var answers = StreamClient.Read(server.Url, request, 3);

                    Assert.Equal(3, answers.Count);
                    foreach (FrameRef frame in answers)
                    {
                        Assert.Equal(ChannelId, frame.SrcId);
                        Assert.True(frame.FrameWrapper.IsMjpeg());
                        Assert.Equal(Pictures.JpegBytes(), frame.FrameWrapper.UndecodedRefData.Buffer.Skip(frame.FrameWrapper.UndecodedRefData.Offset).Take(frame.FrameWrapper.UndecodedRefData.Length));
                    }
                    // The client has gone: the processor detaches its queue and the channel stops the camera's stream.
                    Assert.True(channels.Camera.StreamStopped.Wait(10000));
                    Assert.False(channels.Camera.IsStreamActive(Gardalor.IpDevices.ChannelStreamTypes.MainVideo));
                }
            }
        }

        [Fact]
        public void LiveFramesOfAnUnknownChannelOrWithoutLicenceAreRefused()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                var operatorLogin = TestServer.Credentials("operator", "op");
                Assert.IsType<ServerLicenseException>(Assert.Single(server.Send(new ProxyRequest(server.Url, ChannelId, operatorLogin, Guid.NewGuid(), true, false))));

                server.States.State = ServerStates.Started;
                Assert.IsType<ServerAccessDeniedException>(Assert.Single(server.Send(new ProxyRequest(server.Url, Guid.NewGuid(), operatorLogin, Guid.NewGuid(), true, false))));
                Assert.False(channels.Camera.StreamStarted.IsSet);
            }
        }

        [Fact]
        public void ArchiveFramesAreStreamedInOrderUntilTheEndMark()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                server.States.State = ServerStates.Started;
                var link = new FrameLink(ChannelId, Start.AddMilliseconds(500), null);
                var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), ChannelId, link, null, Guid.NewGuid(), true, 0, false, false, false, false, SearchTypes.FULL, false);

                var answers = server.Send(new ArchiveFramesRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), receiverParams, 10, ArchiveTypes.Main));

                // The frames from the link on (the second and third), then where the archive ended.
                Assert.Equal(new[] { Start.AddSeconds(1), Start.AddSeconds(2) }, answers.Take(2).Cast<FrameRef>().Select(f => f.FrameWrapper.TimeStamp));
                var end = Assert.IsType<ArchiveEndMark>(answers[2]);
                Assert.Equal(Start.AddSeconds(2), end.LastFrameTime);
                Assert.Equal(3, answers.Count);
            }
        }

        [Fact]
        public void FragmentsOfTheInterval()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                server.States.State = ServerStates.Started;
                var login = TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword);

                var fragments = (VideoFragment[])Assert.Single(server.Send(new GetFragmentsIntervalRequest(server.Url, ChannelId, login, Start.AddHours(-1), Start.AddHours(1), 10, ArchiveTypes.Main)));
                var fragment = Assert.Single(fragments);
                Assert.Equal(Start, fragment.begLink.timestmp);
                Assert.Equal(Start.AddSeconds(2), fragment.endLink.timestmp);

                Assert.Empty((VideoFragment[])Assert.Single(server.Send(new GetFragmentsIntervalRequest(server.Url, ChannelId, login, Start.AddHours(1), Start.AddHours(2), 10, ArchiveTypes.Main))));
            }
        }

        [Fact]
        public void ServerInformationTellsTheLicenceOnlyWhenTheServerHasOne()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                var info = (ServerInfoEx)Assert.Single(server.Send(new ServerInfoRequest(server.Url)));
                Assert.Null(info.LicenseParameters);
                Assert.Null(info.LicenseId);
                Assert.Equal(ServerStates.NoLicense, info.ServerState);
                Assert.Equal(1, info.UsedLicenses.MaxCameras);
                Assert.Equal("Main", info.ServerName);
                Assert.Equal("3.1", info.IpDevicePackVersion);
                Assert.Equal(Start.AddSeconds(2), info.ServerLatestRecordTime);

                ServerContext.LicenseParameters = new LicParams { MaxCameras = 16 };
                LicenseCheckHelper.LicenseId = "key-1";
                info = (ServerInfoEx)Assert.Single(server.Send(new ServerInfoRequest(server.Url)));
                Assert.Equal(16, info.LicenseParameters.MaxCameras);
                Assert.Equal("key-1", info.LicenseId);
            }
        }

        [Fact]
        public void RestApiListsChannelsOnlyWithALicence()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                var admin = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret"));
                string body;
                Assert.Equal(HttpStatusCode.BadRequest, server.Get("/api/channels", out body, authorization: admin));
                Assert.Contains("not available", body);

                ServerContext.LicenseParameters = new LicParams { MaxCameras = 16 };
                Assert.True(HttpStatusCode.OK == server.Get("/api/channels", out body, authorization: admin), body);
                Assert.Contains(ChannelId.ToString(), body);
                Assert.Contains("\"Name\":\"Gate\"", body);

                Assert.Equal(HttpStatusCode.OK, server.Get("/api/channels/" + ChannelId + "/status", out body, authorization: admin));
                Assert.Contains("\"Status\":\"Failed\"", body);
                Assert.Equal(HttpStatusCode.NotFound, server.Get("/api/channels/" + Guid.NewGuid(), out body, authorization: admin));
                var operatorLogin = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("operator:op"));
                Assert.Equal(HttpStatusCode.Forbidden, server.Get("/api/channels", out body, authorization: operatorLogin));
            }
        }

        [Fact]
        public void ArchiveIsExportedAsAnMp4File()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                var admin = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret"));
                string query = "/exportarchive?channelid=" + ChannelId + "&fromtime=" + Uri.EscapeDataString(Start.ToString("dd.MM.yyyy H:mm:ss"))
                               + "&totime=" + Uri.EscapeDataString(Start.AddSeconds(5).ToString("dd.MM.yyyy H:mm:ss")) + "&fps=10";
                byte[] file;
                Assert.True(HttpStatusCode.OK == StreamClient.GetBytes(server.Url + query.TrimStart('/'), admin, out file), Encoding.UTF8.GetString(file));

                Assert.Equal("ftyp", Encoding.ASCII.GetString(file, 4, 4));
                string boxes = Encoding.ASCII.GetString(file);
                Assert.Contains("moov", boxes);
                Assert.Contains("jpeg", boxes);
                // The three pictures are in the file, each whole.
                var picture = Pictures.JpegBytes();
                Assert.Equal(3, Occurrences(file, picture));

                string body;
                string backwards = "/exportarchive?channelid=" + ChannelId + "&fromtime=" + Uri.EscapeDataString(Start.AddSeconds(5).ToString("dd.MM.yyyy H:mm:ss"))
                                   + "&totime=" + Uri.EscapeDataString(Start.ToString("dd.MM.yyyy H:mm:ss"));
                Assert.Equal(HttpStatusCode.BadRequest, server.Get(backwards, out body, authorization: admin));
            }
        }

        [Fact]
        public void SpecialEventsComeAsOneJsonArray()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                var type = typeof(Gardalor.Analysis.TrackerNS.PeopleCountingCriticalFpsEvent);
                AnalyticsRegistry.GetEventCatalog().EventDescriptions[type.GUID] = new EventDescription { GUID = type.GUID, GUIName = "Low fps" };
                var events = Enumerable.Range(0, 2).Select(i => CrowdCounter007.InterfaceFake<IArchiveEvent>.Create((name, args) => name == "get_RawEvent"
                    ? new Gardalor.Analysis.TrackerNS.PeopleCountingCriticalFpsEvent(true, i) { EventTime = Start } : name == "get_ChannelId" ? (object)ChannelId : null)).ToArray();
                server.Services[typeof(ArchiveEventsReaderFactory)] = new ArchiveEventsReaderFactory(CrowdCounter007.InterfaceFake<IArchiveEventsReader>.Create((name, args) =>
                    name == "FindSpecialEvents" ? new FindSpecialEventsResult(null, events) : null));
                var admin = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret"));
                string time = Uri.EscapeDataString(Start.ToString("dd.MM.yyyy H:mm:ss"));
                string body;
                Assert.Equal(HttpStatusCode.OK, server.Get("/specialarchiveevents?channelid=" + ChannelId + "&starttime=" + time + "&endtime=" + time + "&eventid=" + type.GUID, out body, authorization: admin));

                Assert.Equal(2, Newtonsoft.Json.Linq.JArray.Parse(body).Count);
            }
        }

        [Fact]
        public void PluginCommandReachesTheAnalyserOfEachChannel()
        {
            TestChannels channels;
            TestServerState state;
            using (var server = CreateServer(out channels, out state))
            {
                server.States.State = ServerStates.Started;
                var command = new PluginCommand(Guid.NewGuid(), Guid.NewGuid(), new List<Guid> { ChannelId }, SerializationHelper.Serialize("zoom"));

                var frames = StreamClient.ReadRawFrames(server.Url, new ExecutePluginCommandRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), command));

                // A big answer: the chunk count, then the serialized results in chunks.
                var wrapper = Assert.IsType<LargePayloadWrapper>(SerializationHelper.Deserialize(frames[0]));
                Assert.Equal(wrapper.ChunksCount, frames.Count - 1);
                var results = (Dictionary<Guid, object>)SerializationHelper.Deserialize(frames.Skip(1).SelectMany(b => b).ToArray());
                Assert.Equal("done: zoom", results[ChannelId]);
                Assert.Equal("zoom", state.LastCommand);
            }
        }

        private static int Occurrences(byte[] data, byte[] part)
        {
            int count = 0;
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                int k = 0;
                while (k < part.Length && data[i + k] == part[k])
                    k++;
                if (k == part.Length)
                    count++;
            }
            return count;
        }

        private sealed class ConfigOf : ICommonConfigReader
        {
            private readonly TestServer _server;

            public ConfigOf(TestServer server)
            {
                _server = server;
            }

            public CommonConfig GetCommonConfig()
            {
                return _server.Config;
            }
        }
    }
}
