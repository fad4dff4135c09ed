using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using Gardalor.ClientServer;
using Gardalor.SelfDiagnostics.Issues;
using GorizontStatusApp.ClientServer;

namespace Gardalor.GUI.SelfDiagnostics
{
    /// <summary>
    /// The self-diagnostics of a program beside the server: the issues raised through its IssueRaiser, one per
    /// code (the last raised), until they are resolved.
    /// </summary>
    public class CoreSelfDiagnostics : IDisposable
    {
        private readonly Dictionary<IssueCode, Issue> _issues = new Dictionary<IssueCode, Issue>();
        private IssueRaiser _issueRaiser;

        /// <summary>Any issue raised or resolved.</summary>
        public event Action IssuesChanged;

        public void SetIssueRaiser(IssueRaiser issueRaiser)
        {
            _issueRaiser = issueRaiser;
            _issueRaiser.CoreIssueRaised += SetIssue;
        }

        public IList<Issue> GetAllIssues()
        {
            lock (_issues)
                return _issues.Values.ToList();
        }

        public virtual void Start()
        {
        }

        protected void SetIssue(Issue issue)
        {
            lock (_issues)
                _issues[issue.Code] = issue;
            IssuesChanged?.Invoke();
        }

        /// <summary>The issue of the code, when one stands, is resolved.</summary>
        protected void Resolve(IssueCode code)
        {
            lock (_issues)
            {
                Issue issue;
                if (!_issues.TryGetValue(code, out issue) || issue.Status == IssueStatus.Ok)
                    return;
                issue.Status = IssueStatus.Ok;
            }
            IssuesChanged?.Invoke();
        }

        public virtual void Dispose()
        {
            if (_issueRaiser != null)
                _issueRaiser.CoreIssueRaised -= SetIssue;
            _issueRaiser = null;
        }
    }

    /// <summary>
    /// The self-diagnostics of the server's tray monitor: the raised issues, and, with a status client, the problem
    /// that the server's information reports (asked every 5 s once started).
    /// </summary>
    public class StatusInfoSelfDiagnostics : CoreSelfDiagnostics
    {
        private const int PollIntervalMs = 5000;
        private readonly GorizontStatusServiceClient _client;
        private Timer _timer;

        public StatusInfoSelfDiagnostics()
        {
        }

        public StatusInfoSelfDiagnostics(GorizontStatusServiceClient client)
        {
            _client = client;
        }

        public override void Start()
        {
            if (_client != null && _timer == null)
                _timer = new Timer(_ => Poll(), null, 0, PollIntervalMs);
        }

        private void Poll()
        {
            ServerInfo info;
            try
            {
                info = _client.GetServerInfo();
            }
            catch (Exception e)
            {
                // An unreachable server is the tray's own state, not an issue of the server.
                Logger.LogException(e, "Server status");
                return;
            }
            if (info == null || info.ServerProblem == ServerProblems.None)
                Resolve(IssueCode.ServerProblem);
            else
                SetIssue(new Issue(IssueCode.ServerProblem) { Description = info.ServerProblem.ToString() });
        }

        public override void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
            base.Dispose();
        }
    }

    /// <summary>The issues of a self-diagnostics as a list (the resolved ones only when asked).</summary>
    public class IssuesContainerViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly CoreSelfDiagnostics _selfDiagnostics;
        private bool _isResolvedIssuesVisible = true;
        private bool _isVisible = true;

        public IssuesContainerViewModel(CoreSelfDiagnostics selfDiagnostics)
        {
            _selfDiagnostics = selfDiagnostics;
            _selfDiagnostics.IssuesChanged += Refresh;
            Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Issue> Issues { get; } = new ObservableCollection<Issue>();

        public bool IsResolvedIssuesVisible
        {
            get { return _isResolvedIssuesVisible; }
            set { _isResolvedIssuesVisible = value; Refresh(); }
        }

        public bool UseSmallStyle { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }

        private void Refresh()
        {
            var shown = _selfDiagnostics.GetAllIssues().Where(i => IsResolvedIssuesVisible || i.Status != IssueStatus.Ok).ToList();
            GUIcommon.BeginInvokeIfRequired(() =>
            {
                Issues.Clear();
                foreach (var issue in shown)
                    Issues.Add(issue);
            });
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void Dispose()
        {
            _selfDiagnostics.IssuesChanged -= Refresh;
        }
    }

    /// <summary>The list of the issues of an IssuesContainerViewModel (DataContext).</summary>
    public class IssuesContainerControl : UserControl
    {
        public IssuesContainerControl()
        {
            var list = new ItemsControl { DisplayMemberPath = nameof(Issue.Code) };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IssuesContainerViewModel.Issues)));
            Content = list;
        }
    }
}
