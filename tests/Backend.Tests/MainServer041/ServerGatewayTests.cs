using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Backend.Tests.Gateway053;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.MainServer041
{
    /// <summary>
    /// The server behind its licence check (LicensedServer): a configuration that a client saves reaches the running
    /// server; the mobile gateway that the server runs beside itself starts (on a first start, with no backup of the config
    /// storage yet, at the first save), hears of each saved configuration and ends with the server; the server answers a
    /// channel's live statistics (which the gateway asks for a frame rate).
    /// </summary>
    public class ServerGatewayTests
    {
        private static readonly AuthInfo Admin = new AuthInfo("admin", MD5Helper.MD5HashWithCheckEmpty("admin"));

        [Fact]
        public void A_configuration_saved_by_a_client_reaches_the_running_server()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    var sender = new ConfigProviderRequestSender(server.ServerUrl, Admin, 20000);
                    var config = sender.GetFullConfig();
                    config.ChannelsConfig.GetChannel(channel.Id).Name = "Gate A";

                    sender.SaveConfig(config);

                    Assert.Contains("Name=\"Gate A\"", Get(folder.Port, "/configex?login=admin&password=admin"));
                }
            }
        }

        [Fact]
        public void The_server_runs_its_gateway_beside_itself_until_its_stop()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    StartGateway(server);
                    Assert.Contains("cross-domain-policy", Get(folder.GatewayPort, "/crossdomain.xml"));
                }
                Assert.True(WaitFor(() => !Answers(folder.GatewayPort)), "The gateway still answers after the server's stop");
            }
        }

        [Fact]
        public void A_saved_configuration_reaches_the_server_s_gateway()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    StartGateway(server);
                    var added = folder.AddChannel("cover");
                    folder.Config.NotifyChannelsConfigChanged();

                    new ConfigProviderRequestSender(server.ServerUrl, Admin, 20000).SaveConfig(folder.Config);

                    Assert.True(WaitFor(() => ChannelStatus(folder.GatewayPort, added.Id).Contains("IsExist=\"true\"")),
                        "The gateway does not know the saved channel: " + ChannelStatus(folder.GatewayPort, added.Id));
                }
            }
        }

        [Fact]
        public void On_a_first_start_the_gateway_runs_after_the_first_save()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    // A first start: the config storage has no backup before the first save, and the gateway ends at once.
                    File.Delete(RunningGateway.BackupFile);
                    Assert.True(server.Server.StartGateway(), "The server did not start its gateway");
                    Assert.True(WaitFor(() => folder.ReadLog().Contains("TalroRel: release")), "The gateway did not end: " + folder.ReadLog());
                    Thread.Sleep(1000);   // its process ends just after; a save while it still runs starts none, the next one does
                    var sender = new ConfigProviderRequestSender(server.ServerUrl, Admin, 20000);

                    var answers = false;
                    for (var save = 0; save < 3 && !answers; save++)
                    {
                        sender.SaveConfig(sender.GetFullConfig());
                        answers = WaitFor(() => Answers(folder.GatewayPort));
                    }

                    Assert.True(answers, "The gateway does not answer after the first save: " + folder.ReadLog());
                }
            }
        }

        [Fact]
        public void The_server_answers_a_channel_s_live_statistics()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                using (var server = new LicensedServer(folder))
                {
                    var user = new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password));
                    using (var live = new ServerRequestClient(new ProxyRequest(server.ServerUrl, channel.Id, user, Guid.NewGuid(), true, false)) { TimeoutMs = 20000 })
                    {
                        Assert.Equal(3, live.ReadAnswers().OfType<FrameRef>().Take(3).Count());

                        var request = new ChannelStatisticsRequest(server.ServerUrl, channel.Id, folder.Config.Users.Single(u => u.Name == ServerFolder.UserName));
                        using (var api = new ChannelStatisticsApi(request))
                        {
                            var statistics = Assert.IsType<ChannelStatistics>(api.Exec());
                            StreamStatistics main;
                            double intervalMs;
                            Assert.True(statistics.TryGetStreamStatistics(Gardalor.IpDevices.ChannelStreamTypes.MainVideo, out main));
                            Assert.True(main.TryGetAvgFramesIntervalMs(out intervalMs));
                            Assert.InRange(intervalMs, 1, 5000);
                        }
                    }
                }
            }
        }

        /// <summary>The gateway's start as the server ends its own, on the config storage's backup as a save leaves it.</summary>
        private static void StartGateway(LicensedServer server)
        {
            RunningGateway.WriteBackupConfig(server.Folder.Config);
            Assert.True(server.Server.StartGateway(), "The server did not start its gateway");
            Assert.True(WaitFor(() => Answers(server.Folder.GatewayPort)), "The gateway does not answer: " + server.Folder.ReadLog());
        }

        private static string ChannelStatus(int port, Guid channelId)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/channelstatus?login=" + ServerFolder.UserName + "&password=" + ServerFolder.Password);
            var body = Encoding.UTF8.GetBytes("[\"" + channelId + "\"]");
            request.Method = "POST";
            request.Proxy = null;
            request.ContentType = "application/json";
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            return Read(request);
        }

        private static string Get(int port, string pathAndQuery)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + pathAndQuery);
            request.Proxy = null;
            request.Timeout = 20000;
            return Read(request);
        }

        private static string Read(HttpWebRequest request)
        {
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        private static bool Answers(int port)
        {
            try
            {
                Get(port, "/crossdomain.xml");
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(60))
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }
    }
}
