using System;
using System.Collections.Generic;

namespace Gardalor.GUI.SelfDiagnostics
{
    /// <summary>A problem that a client found (connection, server, storage), with the server it concerns.</summary>
    public class ClientIssue
    {
        public ClientIssue(string serverUrl, string description)
        {
            ServerUrl = serverUrl;
            Description = description;
            Time = DateTime.Now;
        }

        public string ServerUrl { get; private set; }

        public string Description { get; private set; }

        public DateTime Time { get; private set; }
    }

    /// <summary>Where the parts of a client raise the issues they find; the client's diagnostics subscribe to it.</summary>
    public class IssueRaiser
    {
        public event Action<ClientIssue> IssueRaised;

        public void RaiseIssue(ClientIssue issue)
        {
            IssueRaised?.Invoke(issue);
        }

        /// <summary>The self-diagnostic issues of the programs beside the server (CoreSelfDiagnostics).</summary>
        public event Action<Gardalor.SelfDiagnostics.Issues.Issue> CoreIssueRaised;

        public void RaiseIssue(Gardalor.SelfDiagnostics.Issues.Issue issue)
        {
            CoreIssueRaised?.Invoke(issue);
        }
    }

    /// <summary>
    /// The self-diagnostics of a client: it keeps the issues raised through the IssueRaisers it subscribed to, once
    /// StartProcessingIssues was called, and tells them by server.
    /// </summary>
    public class ClientSelfDiagnostics : IDisposable
    {
        private readonly List<IssueRaiser> _raisers = new List<IssueRaiser>();
        private readonly List<ClientIssue> _issues = new List<ClientIssue>();
        private bool _processing;

        public void SubscribeToIssueUpdateChanged(IssueRaiser issueRaiser)
        {
            issueRaiser.IssueRaised += OnIssueRaised;
            _raisers.Add(issueRaiser);
        }

        public void StartProcessingIssues()
        {
            _processing = true;
        }

        public IList<ClientIssue> GetIssues(string serverUrl)
        {
            lock (_issues)
                return _issues.FindAll(i => serverUrl == null || string.Equals(i.ServerUrl, serverUrl, StringComparison.OrdinalIgnoreCase));
        }

        private void OnIssueRaised(ClientIssue issue)
        {
            if (!_processing)
                return;
            Logger.LogInfo("Issue" + (issue.ServerUrl == null ? string.Empty : " of " + issue.ServerUrl) + ": " + issue.Description);
            lock (_issues)
                _issues.Add(issue);
        }

        public virtual void Dispose()
        {
            foreach (var raiser in _raisers)
                raiser.IssueRaised -= OnIssueRaised;
            _raisers.Clear();
            _processing = false;
        }
    }
}
