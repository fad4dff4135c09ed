using System;
using Backend.Tests.MainServer041;
using DordeTec;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using GorizontStatusApp.ClientServer;
using Xunit;

namespace Backend.Tests.StandaloneHost021
{
    /// <summary>
    /// The standalone host's status (021) of the server of this machine, over the tray monitor's client of the server's
    /// information (011, GUI), against the main server started as the README starts it (no licence: it stops at its
    /// licence check, in state Error, reporting no problem), and once it is gone.
    /// </summary>
    public class MainServerPollingTests
    {
        private sealed class PortReader : ISingleServerConfigReader
        {
            private readonly int _port;
            public PortReader(int port) { _port = port; }
            public SingleServerConfig TryGetSingleServerConfig() => null;
            public Guid TryGetServerId() => Guid.Empty;
            public Gardalor.Config.ServerSettings TryGetServerSettings() => null;
            public int GetServerPort() => _port;
        }

        [Fact]
        public void TheServerStoppedAtItsLicenceCheckIsShownInvalidThenItsEndIsAnError()
        {
            using (var folder = new ServerFolder())
            {
                var reader = new PortReader(folder.Port);
                var client = GorizontStatusServiceClient.Create(ConnectionParametersFactory.TryGetConnectionParameters(reader), reader);
                using (new RunningServer(folder))
                {
                    var info = new StandaloneInfo(client.GetServerInfo());
                    Assert.True(info.IsInvalidServer);
                    Assert.False(info.IsServerActive);
                    Assert.False(info.IsCanConfigureServer);
                    Assert.Equal("Error", info.ServerStateString);
                    Assert.Equal(ServerProblems.None, client.GetServerInfo().ServerProblem);
                }
                Assert.ThrowsAny<Exception>(() => client.GetServerInfo());
            }
        }
    }
}
