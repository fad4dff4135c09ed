/*
 * Hosts a server settings editor in a window. Initialize stores the server id, replication flag,
 * config and credentials, sets the title from host:port, and makes the first connection attempt.
 * Each attempt builds a new ServerSettingsEditor, and only when it yields settings does it replace
 * the window's content and enlarge the window; otherwise the current content stays. The bound
 * TryConnectAgainCommand repeats the attempt with the same stored values, and closing is refused
 * while the hosted editor reports it cannot be closed.
 */
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using System;
using System.Windows;
using System.Windows.Input;

namespace Configurator
{
	/// <summary>
	/// Interaction logic for ServerSettingsWindow.xaml
	/// </summary>
	public partial class ServerSettingsWindow : Window
	{
		public static readonly DependencyProperty TryConnectAgainCommandProperty = DependencyProperty.Register("TryConnectAgainCommand", typeof(ICommand), typeof(ServerSettingsWindow));
		public ICommand TryConnectAgainCommand
		{
			get { return (ICommand)GetValue(TryConnectAgainCommandProperty); }
			set { SetValue(TryConnectAgainCommandProperty, value); }
		}

		private Guid _serverId;
		private bool? _isReplicationServer;
		private CommonConfig _config;
		private ConnectionCredentials _credentials;

		public ServerSettingsWindow()
		{
			this.InitializeComponent();
			TryConnectAgainCommand = new RelayCommand(TryConnectToServer);
		}

		public void Initialize(Guid serverId, bool? isReplicationServer, CommonConfig config, ConnectionCredentials credentials)
		{
			_credentials = credentials;
			_isReplicationServer = isReplicationServer;
			_serverId = serverId;
			_config = config;
			Title = string.Format(Localization.Strings.Configurator.ConfigStorage.ServerAddress, string.Format("{0}:{1}", credentials.ServerHost, credentials.ServerPort));
			TryConnect();
		}

		private void Window_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var editor = SelectActionTemplate.Children[0] as ServerSettingsEditor;
			if (editor != null)
				e.Cancel = !editor.CanBeClosed;
		}
		void TryConnectToServer(object sender)
		{
			TryConnect();
		}
		/// <summary>
		/// Must run after Initialize, because the editor is built from the fields that Initialize
		/// sets.
		/// </summary>
		private void TryConnect()
		{
			var settingsEditor = new ServerSettingsEditor(_serverId, _credentials, _isReplicationServer, _config, false);
			if (settingsEditor.ServerSettings == null)
				return;
			SelectActionTemplate.Children.Clear();
			SelectActionTemplate.Children.Add(settingsEditor);
			Height = 600;
			Width = 900;
		}
	}
}
