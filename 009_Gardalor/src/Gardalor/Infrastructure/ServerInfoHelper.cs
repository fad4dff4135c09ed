using System.Text;
using Gardalor.ClientServer;

namespace Gardalor.Infrastructure
{
    /// <summary>What the server's information tells the programs beside the server (the standalone host's status window).</summary>
    public static class ServerInfoHelper
    {
        /// <summary>True while the server runs without a problem that it reports.</summary>
        public static bool IsStatusCorrect(ServerInfo serverInfo)
        {
            return serverInfo != null && serverInfo.ServerState == ServerStates.Started && serverInfo.ServerProblem == ServerProblems.None;
        }

        /// <summary>The server's state and what it reports of its problems, a line each; empty without information.</summary>
        public static string GetServerInfoString(ServerInfo serverInfo)
        {
            if (serverInfo == null)
                return string.Empty;
            var text = new StringBuilder();
            text.AppendLine(string.IsNullOrEmpty(serverInfo.ServerStateDescription) ? serverInfo.ServerState.ToString() : serverInfo.ServerStateDescription);
            if (serverInfo.ServerProblem != ServerProblems.None)
                text.AppendLine(serverInfo.ServerProblem.ToString());
            if (!string.IsNullOrEmpty(serverInfo.ServerArchiveProblemsDescription))
                text.AppendLine(serverInfo.ServerArchiveProblemsDescription);
            if (!string.IsNullOrEmpty(serverInfo.IncorrectConfigProblem))
                text.AppendLine(serverInfo.IncorrectConfigProblem);
            return text.ToString().TrimEnd();
        }
    }
}
