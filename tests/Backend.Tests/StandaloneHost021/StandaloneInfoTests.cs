using Backend.Tests.ClientServer009;
using DordeTec;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.StandaloneHost021
{
    /// <summary>The standalone host's status (StandaloneInfo) over the information that the server answers.</summary>
    public class StandaloneInfoTests
    {
        private sealed class PortReader : ISingleServerConfigReader
        {
            private readonly int _port;
            public PortReader(int port) { _port = port; }
            public SingleServerConfig TryGetSingleServerConfig() => null;
            public System.Guid TryGetServerId() => System.Guid.Empty;
            public Gardalor.Config.ServerSettings TryGetServerSettings() => null;
            public int GetServerPort() => _port;
        }

        private static ServerInfo AskServer(ServerStates state)
        {
            using (var server = new TestServer())
            {
                server.States.State = state;
                ServerContext.Initialize(ServerContext.GetServerId(), server.States);
                server.Services[typeof(ISingleServerConfigReader)] = new PortReader(server.Port);
                server.Services[typeof(IStatusProbe)] = new TestServerState();
                server.Services[typeof(IServerReserving)] = new TestServerState();
                server.Services[typeof(IpDevicePackInfo)] = new IpDevicePackInfo();
                return (ServerInfo)RequestExecutor.ExecuteSync(new ServerInfoRequest(server.Url));
            }
        }

        [Fact]
        public void ServerWithoutLicenceIsInvalidAndCanBeConfigured()
        {
            var info = new StandaloneInfo(AskServer(ServerStates.NoLicense));

            Assert.True(info.IsInvalidServer);
            Assert.True(info.IsCanConfigureServer);
            Assert.False(info.IsLicenceCorrect);
            Assert.False(info.IsServerActive);
            Assert.False(info.IsStatusCorrect);
            Assert.Equal("NoLicense", info.ServerStateString);
        }

        [Fact]
        public void StartedServerIsActiveAndCorrectAndAnUnansweredOneKeepsTheDefaultPort()
        {
            var info = new StandaloneInfo(AskServer(ServerStates.Started));
            Assert.True(info.IsServerActive);
            Assert.True(info.IsStatusCorrect);
            Assert.True(info.IsLicenceCorrect);
            Assert.False(info.IsInvalidServer);
            Assert.NotEqual(8080, info.ServerPort);

            var none = new StandaloneInfo(null);
            Assert.Equal(8080, none.ServerPort);
            Assert.False(none.IsServerActive);
            Assert.False(none.IsInvalidServer);
            Assert.False(none.IsLicenceCorrect);
            Assert.Equal(string.Empty, none.GetStandaloneInfoString());
            Assert.True(new StandaloneInfo(new ServerInfo { ServerState = ServerStates.Error }).IsInvalidServer);
        }
    }
}
