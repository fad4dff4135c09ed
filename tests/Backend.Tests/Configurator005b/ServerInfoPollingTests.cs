using System;
using System.Threading;
using Backend.Tests.ClientServer009;
using Configurator.TabServers.OneServerInfo;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The servers screen's polling of each server's information, against 009's processors.</summary>
    public class ServerInfoPollingTests
    {
        [Fact]
        public void The_servers_screen_collects_each_servers_information_from_the_server()
        {
            using (var server = new TestServer())
            {
                var state = new TestServerState();
                server.Config.Servers.Add(new SecServer { Id = ServerContext.GetServerId(), Name = "Main" });
                server.Services[typeof(ISingleServerConfigReader)] = new TestSingleServerConfig(server);
                server.Services[typeof(IStatusProbe)] = state;
                server.Services[typeof(IServerReserving)] = state;
                server.Services[typeof(IpDevicePackInfo)] = new IpDevicePackInfo { Version = new Version(3, 1) };
                ServerContext.Initialize(ServerContext.GetServerId(), server.States);
                ServerContext.Archive = null;
                ServerContext.LicenseParameters = null;

                // The configurator's view of the system: the server and one that does not answer.
                var main = new SecServer { Id = ServerContext.GetServerId(), Ip = "127.0.0.1", Port = server.Port };
                var gone = new SecServer { Id = Guid.NewGuid(), Ip = "127.0.0.1", Port = TestServer.FreePort() };
                using (var collectors = new ServersConfigsDataCollectors(new[] { main, gone }))
                {
                    var updated = new ManualResetEventSlim();
                    collectors.ServersInfoDataCollector.DataUpdated += id => { if (id == main.Id) updated.Set(); };
                    collectors.CollectData();
                    Assert.True(updated.Wait(20000));

                    var info = collectors.ServersInfoDataCollector.CollectedDataMap()[main.Id];
                    Assert.Equal("Main", info.ServerName);
                    Assert.Equal(ServerStates.NoLicense, info.ServerState);
                    Assert.Equal(server.Config.Name, info.ConfigName);
                    ServerInfo none;
                    Assert.False(collectors.ServersInfoDataCollector.CollectedDataMap().TryGetValue(gone.Id, out none) && none != null);
                }
            }
        }
    }
}
