using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Backend.Tests.MainServer041;
using Gardalor.Config;
using Gardalor.Monitoring;
using Xunit;
using ZalmeFen.Json;

namespace Backend.Tests.Libraries16
{
    public class Monitoring054Tests
    {
        private sealed class Sink : IMonitoringSink
        {
            public readonly BlockingCollection<ServerMonitoringInfo> ServerInfos = new BlockingCollection<ServerMonitoringInfo>();
            public readonly BlockingCollection<ComputerInfo> ComputerInfos = new BlockingCollection<ComputerInfo>();

            public void UpdateServerInfo(ServerMonitoringInfo serverInfo) { ServerInfos.Add(serverInfo); }

            public void UpdateComputerInfo(ComputerInfo computerInfo) { ComputerInfos.Add(computerInfo); }
        }

        private static CommonConfig Config(int port, bool enabled)
        {
            var config = new CommonConfig();
            config.Servers.Add(new SecServer { Id = Guid.NewGuid(), Name = "s1", Port = port });
            config.MonitoringInfo.MonitoringIsEnabled = enabled;
            return config;
        }

        private static LoopbackHttp Server(string body)
        {
            return new LoopbackHttp(c =>
            {
                var bytes = Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath == "/serverinfo" ? body : "");
                c.Response.StatusCode = c.Request.Url.AbsolutePath == "/serverinfo" ? 200 : 404;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            });
        }

        [Fact]
        public void Poller_hands_the_running_servers_serverinfo_to_the_sink()
        {
            // The main server as the README starts it, on this machine; the agent asks localhost at the server's port.
            using (var folder = new ServerFolder())
            using (new RunningServer(folder))
            {
                folder.Config.MonitoringInfo.MonitoringIsEnabled = true;
                var sink = new Sink();
                new ServerInfoPoller(sink, new MonitoringPolicy(() => folder.Config)).Start();

                ServerMonitoringInfo info;
                Assert.True(sink.ServerInfos.TryTake(out info, 10000));
                Assert.NotNull(info);
                Assert.Equal(folder.ServerId, info.ServerId);
                Assert.Equal("main", info.ServerName);
                Assert.False(string.IsNullOrEmpty(info.ServerVersion));
            }
        }

        [Fact]
        public void Poller_reports_null_without_an_answer_nothing_when_disabled_and_throws_on_bad_json()
        {
            var sink = new Sink();
            using (var server = Server(""))
            {
                var config = Config(server.Port, true);
                new ServerInfoPoller(sink, new MonitoringPolicy(() => config)).OnGetServerInfoAction();
                Assert.Null(sink.ServerInfos.Take());

                config.MonitoringInfo.MonitoringIsEnabled = false;
                new ServerInfoPoller(sink, new MonitoringPolicy(() => config)).OnGetServerInfoAction();
                Assert.Equal(0, sink.ServerInfos.Count);
            }

            var gone = Server("");
            gone.Dispose();
            var closed = Config(gone.Port, true);
            new ServerInfoPoller(sink, new MonitoringPolicy(() => closed)).OnGetServerInfoAction();
            Assert.Null(sink.ServerInfos.Take());

            using (var server = Server("{not json"))
            {
                var config = Config(server.Port, true);
                Assert.ThrowsAny<Exception>(() => new ServerInfoPoller(sink, new MonitoringPolicy(() => config)).OnGetServerInfoAction());
                Assert.Equal(0, sink.ServerInfos.Count);
            }
        }

        [Fact]
        public void Network_monitor_samples_cpu_memory_and_adapters()
        {
            var sink = new Sink();
            var config = Config(1, true);
            new NetworkMonitor(sink, new ServiceContainer(), new MonitoringPolicy(() => config)).Start();

            ComputerInfo info = null;
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline && sink.ComputerInfos.TryTake(out info, 1000))
                if (info.Adapters.Count > 0)
                    break;
            Assert.NotNull(info);
            Assert.True(info.TotalRamMb > 0);
            Assert.InRange(info.Cpu, 0, 100);
            Assert.DoesNotContain(info.Adapters, a => a.Name == "lo");
            Assert.All(info.Adapters, a => Assert.True(a.Max > 0 && a.Current >= 0));
        }
    }
}
