/*
 * Hosts the settings editor for one server taken from the config. A caller constructs the window
 * and then calls Initialize. Initialize finds the server by id, points a private copy of the
 * credentials at that server's address, sets the title and makes the first connection attempt.
 * Each attempt builds a new ServerSettingsEditor and swaps it in only when the editor produced
 * settings, and the bound retry command repeats the attempt. Closing is cancelled while an
 * installed editor reports that it cannot close without applying its settings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization;
using Gardalor.GUI;
using Strings = Localization.Strings;

namespace Configurator.TabServers
{
	/// <summary>
	/// Interaction logic for ServerSettingsWindow.xaml
	/// </summary>
	public partial class ServerSettingsWindow : Window
	{
		private bool? _isReplicationServer;
		private IDisabledFeaturesInfo _disabledFeaturesInfo;
		private CommonConfig _config;
		private ISessionCredentials _credentials;

		/// <summary>
		/// Registered as a dependency property so the XAML can bind to the retry command.
		/// </summary>
		public static readonly DependencyProperty TryConnectAgainCommandProperty
			= DependencyProperty.Register(
				nameof(TryConnectAgainCommand),
				typeof (ICommand),
				typeof (ServerSettingsWindow));

		public ICommand TryConnectAgainCommand
		{
			get
			{
				return (ICommand) GetValue(TryConnectAgainCommandProperty);
			}

			set
			{
				SetValue(TryConnectAgainCommandProperty, value);
			}
		}

		public ServerSettingsWindow()
		{
			InitializeComponent();

			TryConnectAgainCommand = new RelayCommand(TryConnectToServer);
		}

		public void Initialize(
			Guid serverId,
			bool? isReplicationServer,
			CommonConfig config,
			ISessionCredentials credentials,
			IDisabledFeaturesInfo disabledFeaturesInfo
			)
		{
			Owner = AncestorHelper.FindActiveWindow();
			_disabledFeaturesInfo = disabledFeaturesInfo;
			// The credentials are cloned so that overwriting ServerIp and ServerPort below leaves
			// the caller's credentials unchanged.
			_credentials = credentials.CloneSessionCredentials();
			_isReplicationServer = isReplicationServer;
			_config = config;

			var server = config.Servers.FirstOrDefault(a => a.Id == serverId);

			// An unknown id leaves the window without a title and without an editor, and no
			// connection attempt is made.
			if (server == null)
			{
				return;
			}

			_credentials.ServerIp = server.Ip;
			_credentials.ServerPort = server.Port;

			Title = string.Format(Strings.Configurator.ConfigStorage.ServerAddress, string.Format("{0}:{1}", server.Ip, server.Port));

			TryConnect();
		}

		private void Window_OnClosing(object sender, CancelEventArgs e)
		{
			var editor = SelectActionTemplate.Children[0] as ServerSettingsEditor;

			if (editor == null)
			{
				return;
			}

			e.Cancel = !editor.CanBeClosedWithoutApplyingSettings();
		}

		private void TryConnectToServer(object sender)
		{
			TryConnect();
		}

		private void TryConnect()
		{
			// The as-cast passes null when the disabled-features object is not a
			// DisabledFeaturesInfo.
			var editor = new ServerSettingsEditor(_credentials, _isReplicationServer, _config, _disabledFeaturesInfo as DisabledFeaturesInfo);

			// Without settings the current content stays in place, so a failed retry keeps
			// whatever is already shown.
			if (editor.ServerSettings == null)
			{
				return;
			}

			SelectActionTemplate.Children.Clear();
			SelectActionTemplate.Children.Add(editor);

			Height = 660;
			Width = 964;
		}

		private void CloseWindow(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
