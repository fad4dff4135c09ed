using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Gardalor.ClientServer;
using Gardalor.GUI.SelfDiagnostics;
using GUISDK.GuiEngine;

namespace Gardalor.SelfDiagnostics.Handler
{
	/// <summary>What the server diagnostics window checks: the server's address, and the configurator's server.</summary>
	internal class DiagnosticsCommandDependency
	{
		public DiagnosticsCommandDependency(string serverUri, string configuratorServerUri)
		{
			ServerUri = serverUri;
			ConfiguratorServerUri = configuratorServerUri;
		}

		public string ServerUri { get; }

		public string ConfiguratorServerUri { get; }
	}

	/// <summary>The configurator's diagnostics of one server: the issue raiser that its checks raise the issues through.</summary>
	internal class DiagnosticsDependencies : IDisposable
	{
		public DiagnosticsDependencies(DiagnosticsCommandDependency dependency)
		{
			Dependency = dependency;
		}

		public DiagnosticsCommandDependency Dependency { get; }

		public IssueRaiser IssueRaiser { get; } = new IssueRaiser();

		public void Dispose()
		{
		}
	}

	internal static class DiagnosticsDependencyFactory
	{
		public static DiagnosticsDependencies CreateConfiguratorDependenciesByUriInst(DiagnosticsCommandDependency dependency)
		{
			return new DiagnosticsDependencies(dependency);
		}
	}

	internal partial class ConfiguratorSelfDiagnostics
	{
		/// <summary>The diagnostics of one server: it keeps the issues raised through the dependencies' raiser.</summary>
		public ConfiguratorSelfDiagnostics(DiagnosticsDependencies dependencies) : this()
		{
			Dependencies = dependencies;
			SubscribeToIssueUpdateChanged(dependencies.IssueRaiser);
			StartProcessingIssues();
		}

		public DiagnosticsDependencies Dependencies { get; }
	}

	/// <summary>
	/// The server diagnostics window: a check asks the server its information (ServerInfoRequest) and raises an issue
	/// for each problem that it reports (unreachable, the server's problem, its archive, its configuration); the
	/// window lists the server's issues.
	/// </summary>
	[View(typeof(IssueMainControl))]
	internal class IssueMainControlViewModel : ViewModelWithOkCancelOptions
	{
		private readonly ConfiguratorSelfDiagnostics _diagnostics;
		private readonly string _serverUri;

		public IssueMainControlViewModel(ConfiguratorSelfDiagnostics diagnostics, string serverUri, string header, string configuratorServerUri) : base(header)
		{
			_diagnostics = diagnostics;
			_serverUri = serverUri;
			ConfiguratorServerUri = configuratorServerUri;
		}

		public string ConfiguratorServerUri { get; }

		public ObservableCollection<ClientIssue> Issues { get; } = new ObservableCollection<ClientIssue>();

		public async Task CheckIssuesManually()
		{
			var raiser = _diagnostics.Dependencies.IssueRaiser;
			ServerInfo info = null;
			try
			{
				info = await Task.Run(() => RequestExecutor.ExecuteSync(new ServerInfoRequest(_serverUri)) as ServerInfo);
			}
			catch (Exception e)
			{
				raiser.RaiseIssue(new ClientIssue(_serverUri, e.Message));
			}
			if (info != null)
			{
				if (info.ServerProblem != ServerProblems.None)
					raiser.RaiseIssue(new ClientIssue(_serverUri, info.ServerProblem + (string.IsNullOrEmpty(info.ServerStateDescription) ? string.Empty : ": " + info.ServerStateDescription)));
				if (!string.IsNullOrEmpty(info.ServerArchiveProblemsDescription))
					raiser.RaiseIssue(new ClientIssue(_serverUri, info.ServerArchiveProblemsDescription));
				if (!string.IsNullOrEmpty(info.IncorrectConfigProblem))
					raiser.RaiseIssue(new ClientIssue(_serverUri, info.IncorrectConfigProblem));
			}
			Issues.Clear();
			foreach (var issue in _diagnostics.GetIssues(_serverUri))
				Issues.Add(issue);
		}
	}

	/// <summary>The list of the server's issues (time and description) of an IssueMainControlViewModel.</summary>
	internal class IssueMainControl : UserControl
	{
		public IssueMainControl()
		{
			var list = new ListView();
			var view = new GridView();
			view.Columns.Add(new GridViewColumn { DisplayMemberBinding = new Binding(nameof(ClientIssue.Time)), Width = 150 });
			view.Columns.Add(new GridViewColumn { DisplayMemberBinding = new Binding(nameof(ClientIssue.Description)), Width = 500 });
			list.View = view;
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IssueMainControlViewModel.Issues)));
			Content = list;
		}
	}
}
