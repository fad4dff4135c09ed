using Gardalor.Util;

namespace Gardalor
{
    /// <summary>Addresses of the servers' REST (HTTP) root.</summary>
    public static class RestTools
    {
        /// <summary>The root address of the server's host at the port: http://host:port/ (the host taken from a URL or a bare name).</summary>
        public static string GetHostRoot(string serverUrl, int port)
        {
            return serverUrl.GetHostFromUrl().BuildServerUrl(port);
        }
    }

    /// <summary>
    /// The crash report of an exception that a view caught. Sending reports to the maker is not part of this build:
    /// the report goes to the program's log.
    /// </summary>
    public static class ReportCrash
    {
        public static void AnalyzeAndSend(System.Exception exception, string comment)
        {
            Logger.LogException(exception, string.IsNullOrEmpty(comment) ? "Crash report" : comment);
        }
    }
}
