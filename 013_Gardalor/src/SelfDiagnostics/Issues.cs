using System;

namespace Gardalor.SelfDiagnostics.Issues
{
    /// <summary>What a self-diagnostic issue is about.</summary>
    public enum IssueCode
    {
        /// <summary>The server's Windows service is not installed.</summary>
        ServiceNotFound,
        /// <summary>The server's Windows service did not start.</summary>
        ServiceStartFailed,
        /// <summary>The server reports a problem in its information (ServerInfo.ServerProblem).</summary>
        ServerProblem,
    }

    /// <summary>Whether an issue still stands.</summary>
    public enum IssueStatus
    {
        /// <summary>Resolved.</summary>
        Ok,
        /// <summary>Raised and not resolved.</summary>
        Error,
    }

    /// <summary>An issue that the self-diagnostics found; it stands (Error) until it is resolved.</summary>
    [Serializable]
    public class Issue
    {
        public Issue(IssueCode code)
        {
            Code = code;
            Status = IssueStatus.Error;
            Time = DateTime.Now;
        }

        public IssueCode Code { get; private set; }

        public IssueStatus Status { get; set; }

        public DateTime Time { get; private set; }

        /// <summary>More about the issue (the server's problem); may be empty.</summary>
        public string Description { get; set; }
    }
}
