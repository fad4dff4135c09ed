using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Handler;

namespace Configurator.TabServers.ListServers
{
    /// <summary>The self-diagnostic issues that the configurator found with a server (each one stands until resolved).</summary>
    internal static class IssuesProvider
    {
        public static async Task<List<SelfDiagnosticsIssue>> GetIssues(string serverUrl, IUserCredentials credentials)
        {
            var issues = await ConfiguratorSelfDiagnostics.GetIssuesForUrl(serverUrl).ConfigureAwait(false);
            return issues.Select(i => new SelfDiagnosticsIssue { SelfDiagnosticsIssueStatus = SelfDiagnosticsIssueStatus.Error }).ToList();
        }
    }
}
