/*
 * Dialog shown when the main config storage server has lost its licence. It walks the user through
 * two stages bound to MainStageIsVisible and SetNewStorageStageIsVisible. The constructor reads
 * the storage URL from the connected provider, fills the adapter picker for the current server and
 * wires BackCommand and NextCommand, which the XAML reaches through DataContext. On the main
 * stage, Next either starts the licence installer for the storage host, rechecks the storage
 * status or moves on to the second stage. On the second stage, Next offers to make the current
 * server the main one. Server calls run inside a WaitDialog, and the "current main" text is
 * refined later from the server's network adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.Util;
using Localization;
using static Gardalor.GUI.WaitDialog;

namespace Configurator.ConfigStorage
{
	public partial class StorageLicenceLost
	{
		public ICommand BackCommand
		{
			get { return (ICommand)GetValue(BackCommandProperty); }
			set { SetValue(BackCommandProperty, value); }
		}

		public static readonly DependencyProperty BackCommandProperty =
			DependencyProperty.Register("BackCommand", typeof(ICommand), typeof(StorageLicenceLost), new PropertyMetadata(null));

		public ICommand NextCommand
		{
			get { return (ICommand)GetValue(NextCommandProperty); }
			set { SetValue(NextCommandProperty, value); }
		}

		public static readonly DependencyProperty NextCommandProperty =
			DependencyProperty.Register("NextCommand", typeof(ICommand), typeof(StorageLicenceLost), new PropertyMetadata(null));

		public bool MainStageIsVisible
		{
			get { return (bool)GetValue(MainStageIsVisibleProperty); }
			set { SetValue(MainStageIsVisibleProperty, value); }
		}

		public static readonly DependencyProperty MainStageIsVisibleProperty =
			DependencyProperty.Register("MainStageIsVisible", typeof(bool), typeof(StorageLicenceLost), new PropertyMetadata(true));

		public bool SetNewStorageStageIsVisible
		{
			get { return (bool)GetValue(SetNewStorageStageIsVisibleProperty); }
			set { SetValue(SetNewStorageStageIsVisibleProperty, value); }
		}

		public static readonly DependencyProperty SetNewStorageStageIsVisibleProperty =
			DependencyProperty.Register("SetNewStorageStageIsVisible", typeof(bool), typeof(StorageLicenceLost), new PropertyMetadata(false));


		public string ServerIsOffText
		{
			get { return (string)GetValue(ServerIsOffTextProperty); }
			set { SetValue(ServerIsOffTextProperty, value); }
		}

		public static readonly DependencyProperty ServerIsOffTextProperty =
			DependencyProperty.Register("ServerIsOffText", typeof(string), typeof(StorageLicenceLost), new PropertyMetadata(""));

		/// <summary>
		/// False when the storage URL could not be read; in that case the constructor has already
		/// called Close.
		/// </summary>
		public bool IsInit { get; private set; }
		private readonly Guid _serverId;
		private readonly AdvancedConfigProvider _connectedConfigProvider;
		private readonly ConfigProviderCredentials _credentials;
		/// <summary>
		/// These are set once in the constructor; _storageIp and _storagePort are what the licence
		/// installer is started with.
		/// </summary>
		private string _storageUrl;
		private string _storageIp;
		private int _storagePort;

		public event Action SuccessfullyConnected;

		public StorageLicenceLost(AdvancedConfigProvider connectedConfigProvider, Guid serverId, ConfigProviderCredentials credentials, StorageStatus storageStatus)
		{
			InitializeComponent();
			// Makes the dependency properties above the binding source for the XAML.
			DataContext = this;
			_connectedConfigProvider = connectedConfigProvider;
			_credentials = credentials;
			_serverId = serverId;
			// If the storage URL can't be read, the user is told, IsInit stays false and the
			// window closes before any command is wired, so BackCommand and NextCommand stay null.
			try
			{
				_storageUrl = _connectedConfigProvider.GetStorageUrl(true);
			}
			catch (ConfigProviderException ex)
			{
				LOGGER.Error(ex, "Не удалось получить адрес главного сервера.");
				GUIcommon.ShowInfo(this, string.Format(Strings.Configurator.ConfigStorage.ServerSettingsDisconnect, credentials.ServerUrl));
				IsInit = false;
				Close();
				return;
			}
			IsInit = true;
			_storageIp = UrlHelper.GetHostFromUrl(_storageUrl);
			ServerIsOffText = string.Format(Strings.Configurator.ConfigStorage.MainServerLicenceOffDescr, _storageIp);
			// 8080 is passed as the fallback port.
			_storagePort = UrlHelper.GetPortFromUrl(_storageUrl, 8080);
			var authHistoryController = new AuthHistoryController();
			authHistoryController.LoadServersHistory();
			ServerInfoViewSetCurrentMain.Initialize(authHistoryController, new List<string>());
			// Lists the current server's adapters; the picker's ServerHost later becomes the host
			// of the new main server URL.
			ServerInfoViewSetCurrentMain.FillAdaptersListAndSetFirst(credentials.ServerUrl, credentials.AuthInfo);
			var host = UrlHelper.GetHostFromUrl(credentials.ServerUrl);
			// Shows the host from the credentials first; GetAdapterAddress may replace it once the
			// adapter list arrives.
			TextBlockMainCurrentMain.Text = string.Format(Strings.Configurator.ConfigStorage.MainCurrentMain, host);
			// Not awaited, so the constructor returns at once and the text may change afterwards.
			GetAdapterAddress(credentials);
			BackCommand = new RelayCommand(BackOnClick);
			NextCommand = new RelayCommand(NextOnClick);
			// For an active storage whose URL is wrong, both stages and the Back button are
			// hidden.
			if (storageStatus.StorageUrlIsWrong && storageStatus.IsActive)
			{
				SetNewStorageStageIsVisible = false;
				MainStageIsVisible = false;
				BackButton.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Each address is wrapped in brackets. If that form counts as IPv6, it is kept and the
		/// scan goes on. A non-IPv6 address that passes IsCorrectIpv4Address replaces it, and any
		/// non-IPv6 entry ends the scan once an address is held. So for [IPv6, IPv4] the IPv4
		/// address is shown, and with only IPv6 addresses the last one is shown. A null or empty
		/// list leaves the text unchanged.
		/// </summary>
		private async void GetAdapterAddress(ConfigProviderCredentials credentials)
		{
			var result = await ReceiveServerNetworkAdapters(credentials.ServerUrl, credentials.AuthInfo);
			if (result != null && result.Count > 0)
			{
				var secondAddress = string.Empty;
				foreach (var itemIpAddress in result.SelectMany(networkAdapterInfo => networkAdapterInfo.IpAddresses))
				{
					var checkingAddress = "[" + itemIpAddress + "]";
					if (checkingAddress.IsIPv6())
					{
						secondAddress = checkingAddress;
					}
					else
					{
						if (IsCorrectIpv4Address(itemIpAddress))
						{
							secondAddress = itemIpAddress;
						}
						if (!string.IsNullOrEmpty(secondAddress))
						{
							break;
						}
					}
				}
				if (!string.IsNullOrEmpty(secondAddress))
				{
					TextBlockMainCurrentMain.Text = string.Format(Strings.Configurator.ConfigStorage.MainCurrentMain, secondAddress);
				}
			}
		}

		private bool IsCorrectIpv4Address(string ipAddress)
		{
			var indexes = new List<int>();
			for (var i = 0; i < ipAddress.Length; i++)
			{
				if (ipAddress[i] == ':')
				{
					indexes.Add(i);
				}
			}
			return indexes.Count <= 2;
		}

		/// <summary>
		/// Runs the adapter request as a long-running task. A failure in the request or in starting
		/// the task is logged and yields null instead of a faulted task, so the awaiting code needs
		/// only a null check.
		/// </summary>
		private System.Threading.Tasks.Task<List<NetworkAdapterInfo>> ReceiveServerNetworkAdapters(string serverUrl, AuthInfo authInfo)
		{
			try
			{
				return System.Threading.Tasks.Task<List<NetworkAdapterInfo>>.Factory.StartNew(
					() =>
					{
						try
						{
							return (List<NetworkAdapterInfo>)new GetNetworkAdaptersRequest(serverUrl, authInfo).RequestAction(null);
						}
						catch (Exception ex)
						{
							LOGGER.Error(ex, "Ошибка при получении списка адаптеров сервера");
							return null;
						}
					}, System.Threading.Tasks.TaskCreationOptions.LongRunning);
			}
			catch (Exception ex)
			{
				LOGGER.Error(ex, "Ошибка при получении списка адаптеров сервера");
			}
			return System.Threading.Tasks.Task.FromResult<List<NetworkAdapterInfo>>(null);
		}

		/// <summary>
		/// On the main stage, Back closes the window; on the second stage, it returns to the main
		/// stage and restores its title.
		/// </summary>
		private void BackOnClick(object sender)
		{
			if (MainStageIsVisible)
			{
				Close();
				return;
			}
			Title = Strings.Configurator.ConfigStorage.MainServerOff;
			MainStageIsVisible = true;
			SetNewStorageStageIsVisible = false;
		}

		private void NextOnClick(object sender)
		{
			// The radio buttons choose the action; the last branch is taken when neither the
			// licence option nor the reconnect option is checked.
			if (MainStageIsVisible)
			{
				if (TryAddLicenceMainServer.IsChecked == true)
				{
					LicenseInstall.LicenseInstallerConstructor.CreateAndStart(GUIcommon.FindActiveWindow(), _storageIp, _storagePort, _credentials.AuthInfo);
				}
				else if (TryConnectAgainRb.IsChecked == true)
				{
					TryConnectAgain();
				}
				else
				{
					Title = Strings.Configurator.ConfigStorage.MainServerOff4;
					MainStageIsVisible = false;
					SetNewStorageStageIsVisible = true;
				}
				return;
			}
			TryMakeCurrentServerMain();
		}

		private void TryMakeCurrentServerMain()
		{
			// Keeps the current server's port, with 8080 as the fallback, but takes the host
			// chosen in the adapter picker.
			var port = UrlHelper.GetPortFromUrl(_credentials.ServerUrl, 8080);
			var newServerUrl = UrlHelper.ConvertUrl(ServerInfoViewSetCurrentMain.ServerHost, port);
			if (!GUIcommon.ConfirmDlg(this, string.Format(Strings.Configurator.ConfigStorage.TrymakeCurrentMainQuest, newServerUrl)))
			{
				return;
			}
			// The success callback runs only if the wait dialog finishes without throwing;
			// otherwise the helper shows the error and the window stays open.
			ConfiguratorStorageHelper.WaitDialogWithTryCatch(MakeCurrentServerMain(newServerUrl), () =>
			{
				GUIcommon.ShowInfo(this, Strings.Configurator.ConfigStorage.SuccessTryConnect);
				Close();
			}, this);
		}

		private WaitDialogAction MakeCurrentServerMain(string newServerUrl)
		{
			// Returns null because there is no result to hand back; the caller only needs the call
			// not to throw.
			return (WaitDialogHost host) =>
			{
				_connectedConfigProvider.MakeCurrentServerMain(newServerUrl);
				return null;
			};
		}

		private void TryConnectAgain()
		{
			// When the storage is active, SuccessfullyConnected is raised and this method does not
			// close the window; otherwise a failure message is shown and the window stays open.
			if (ConfiguratorStorageHelper.GetStorageStatus(this, _connectedConfigProvider).IsActive)
			{
				SuccessfullyConnected?.Invoke();
				return;
			}
			McMessageBox.Show(this, Strings.Configurator.ConfigStorage.FailMainIsOff, "");
		}

		private void ShowStatusMessageOnSuccess()
		{
			// The window closes whether the storage is active or not; only the message and its
			// type differ.
			if (ConfiguratorStorageHelper.GetStorageStatus(this, _connectedConfigProvider).IsActive)
			{
				McMessageBox.Show(this, Strings.Configurator.ConfigStorage.SuccessTryConnect, "");
			}
			else
			{
				McMessageBox.Show(this, Strings.Configurator.ConfigStorage.FailMainIsOff, "", McMessageBoxButton.OK, MessageBoxType.Warn);
			}
			Close();
		}

		private WaitDialogAction TryFixServer(string newServerUrl)
		{
			return (WaitDialogHost host) =>
			{
				// Passes the stored server id, the new URL and false straight to the provider, and
				// returns null as the dialog result.
				_connectedConfigProvider.TryFixServer(_serverId, newServerUrl, false);
				return null;
			};
		}
	}
}
