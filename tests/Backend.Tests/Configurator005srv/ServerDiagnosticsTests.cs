using System.Collections.Generic;
using System.Linq;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.SelfDiagnostics.Handler;
using Xunit;

namespace Backend.Tests.Configurator005srv
{
    /// <summary>
    /// The servers tab's diagnostics window (ServerInfoViewModel's self-diagnostics command): a check asks the server
    /// its information and lists the problem that the server reports; a server that does not answer is an issue too.
    /// </summary>
    public class ServerDiagnosticsTests
    {
        private sealed class ProblemSource : IServerStatusSource
        {
            public bool IsReplicationServer => false;
            public bool IsManualReplicationEnabled => false;
            public string ArchiveProblemsDescription => string.Empty;
            public string StateDescription => string.Empty;
            public string IncorrectConfigProblem => string.Empty;
            public ServerProblems ServerProblem => ServerProblems.KeyNotFound;
            public ServerSubSystemStates SubSystemStates => default(ServerSubSystemStates);
            public List<HardDriveSmartInfo> HardDrivesSmart => new List<HardDriveSmartInfo>();
        }

        private static IssueMainControlViewModel Check(string serverUri, out ConfiguratorSelfDiagnostics diagnostics)
        {
            var dependencies = DiagnosticsDependencyFactory.CreateConfiguratorDependenciesByUriInst(new DiagnosticsCommandDependency(serverUri, serverUri));
            diagnostics = new ConfiguratorSelfDiagnostics(dependencies);
            diagnostics.SetDefaultSettings();
            var window = new IssueMainControlViewModel(diagnostics, serverUri, "diagnostics", serverUri);
            window.CheckIssuesManually().Wait();
            return window;
        }

        [Fact]
        public void Check_ListsTheServersReportedProblem_AndAnUnansweringServer()
        {
            var previous = ServerContext.StatusSource;
            using (var server = new TestServer())
            {
                server.Services[typeof(ISingleServerConfigReader)] = new TestSingleServerConfig(server);
                server.Services[typeof(IStatusProbe)] = new TestServerState();
                server.Services[typeof(IServerReserving)] = new TestServerState();
                server.Services[typeof(IpDevicePackInfo)] = new IpDevicePackInfo();
                ServerContext.StatusSource = new ProblemSource();
                try
                {
                    ConfiguratorSelfDiagnostics diagnostics;
                    var window = Check(server.Url, out diagnostics);
                    using (diagnostics)
                    {
                        var issue = Assert.Single(window.Issues);
                        Assert.StartsWith("KeyNotFound", issue.Description);
                        Assert.Equal(server.Url, issue.ServerUrl);
                    }
                }
                finally
                {
                    ServerContext.StatusSource = previous;
                }
            }

            var gone = "http://127.0.0.1:" + TestServer.FreePort() + "/";
            ConfiguratorSelfDiagnostics goneDiagnostics;
            var goneWindow = Check(gone, out goneDiagnostics);
            using (goneDiagnostics)
                Assert.Single(goneWindow.Issues);
        }
    }
}
