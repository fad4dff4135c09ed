using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.GUI.SelfDiagnostics;
using Gardalor.GUI.ServerStatusInfo;
using Gardalor.SelfDiagnostics.Issues;
using GorizontStatusApp.ClientServer;
using Xunit;

namespace Backend.Tests.TrayMonitor011
{
    /// <summary>
    /// The tray monitor's status polling, built as its BelsaTiaConstructor builds it: the server of this machine at the
    /// port of the server's config, its information asked every 5 s, the problem it reports kept as an issue.
    /// </summary>
    public class TrayMonitorTests
    {
        private sealed class ProblemSource : IServerStatusSource
        {
            public ServerProblems Problem;
            public bool IsReplicationServer => false;
            public bool IsManualReplicationEnabled => false;
            public string ArchiveProblemsDescription => string.Empty;
            public string StateDescription => string.Empty;
            public string IncorrectConfigProblem => string.Empty;
            public ServerProblems ServerProblem => Problem;
            public ServerSubSystemStates SubSystemStates => default(ServerSubSystemStates);
            public List<HardDriveSmartInfo> HardDrivesSmart => new List<HardDriveSmartInfo>();
        }

        private sealed class PortReader : ISingleServerConfigReader
        {
            private readonly int _port;
            public PortReader(int port) { _port = port; }
            public SingleServerConfig TryGetSingleServerConfig() => null;
            public Guid TryGetServerId() => Guid.Empty;
            public Gardalor.Config.ServerSettings TryGetServerSettings() => null;
            public int GetServerPort() => _port > 0 ? _port : throw new InvalidOperationException("no server config");
        }

        private static StatusInfoSelfDiagnostics CreateDiagnostics(ISingleServerConfigReader reader, IssueRaiser raiser)
        {
            var diagnostics = new StatusInfoSelfDiagnostics(GorizontStatusServiceClient.Create(ConnectionParametersFactory.TryGetConnectionParameters(reader), reader));
            diagnostics.SetIssueRaiser(raiser);
            return diagnostics;
        }

        private static Issue WaitForIssue(CoreSelfDiagnostics diagnostics, Func<Issue, bool> match)
        {
            for (int i = 0; i < 100; i++)
            {
                var issue = diagnostics.GetAllIssues().FirstOrDefault(match);
                if (issue != null)
                    return issue;
                Thread.Sleep(100);
            }
            return null;
        }

        [Fact]
        public void PollsTheServerAndKeepsItsProblemUntilItIsGone()
        {
            var previous = ServerContext.StatusSource;
            var source = new ProblemSource { Problem = ServerProblems.KeyNotFound };
            using (var server = new TestServer())
            {
                server.Services[typeof(Gardalor.ConfigProviding.ISingleServerConfigReader)] = new PortReader(server.Port);
                server.Services[typeof(IStatusProbe)] = new TestServerState();
                server.Services[typeof(IServerReserving)] = new TestServerState();
                server.Services[typeof(IpDevicePackInfo)] = new IpDevicePackInfo();
                ServerContext.StatusSource = source;
                var raiser = new IssueRaiser();
                using (var diagnostics = CreateDiagnostics(new PortReader(server.Port), raiser))
                {
                    try
                    {
                        diagnostics.Start();
                        var issue = WaitForIssue(diagnostics, i => i.Code == IssueCode.ServerProblem && i.Status == IssueStatus.Error);
                        Assert.NotNull(issue);
                        Assert.Equal("KeyNotFound", issue.Description);

                        // The window raises what it finds itself through the same raiser.
                        raiser.RaiseIssue(new Issue(IssueCode.ServiceNotFound));
                        Assert.Contains(diagnostics.GetAllIssues(), i => i.Code == IssueCode.ServiceNotFound);

                        source.Problem = ServerProblems.None;
                        Assert.NotNull(WaitForIssue(diagnostics, i => i.Code == IssueCode.ServerProblem && i.Status == IssueStatus.Ok));
                    }
                    finally
                    {
                        ServerContext.StatusSource = previous;
                    }
                }
            }
        }

        [Fact]
        public void AServerThatIsDownOrNoConfigRaisesNoIssue()
        {
            Assert.Null(ConnectionParametersFactory.TryGetConnectionParameters(new PortReader(0)));

            int port;
            using (var closed = new TestServer())
                port = closed.Port;
            var client = GorizontStatusServiceClient.Create(ConnectionParametersFactory.TryGetConnectionParameters(new PortReader(port)), null);
            Assert.ThrowsAny<Exception>(() => client.GetServerInfo());
            using (var diagnostics = CreateDiagnostics(new PortReader(port), new IssueRaiser()))
            {
                diagnostics.Start();
                Thread.Sleep(1500);
                Assert.Empty(diagnostics.GetAllIssues());
            }
        }

        [Fact]
        public void TheLicenceStatesMakeTheLicenceInvalidAndNameItInTheTooltip()
        {
            foreach (var state in new[] { ServerStates.NoLicense, ServerStates.IncorrectLicense, ServerStates.LicenseError, ServerStates.LicenseNotValid })
            {
                var info = new ServerInfo { ServerState = state };
                Assert.False(info.IsLicenseValid());
                Assert.Contains(Localization.Strings.Common.MsgIncorrectLicense, info.GetToolTipWithLicense());
            }
            var running = new ServerInfo { ServerState = ServerStates.Started, ServerStateDescription = "works" };
            Assert.True(running.IsLicenseValid());
            Assert.Equal("works", running.GetToolTipWithLicense());
            Assert.Equal("Blocked", new ServerInfo { ServerState = ServerStates.Blocked }.GetStatusInfo());
        }
    }
}
