/*
 * Wizard window for when the main storage server cannot be reached. Three stages, switched through
 * bound visibility flags, offer retrying the connection, pointing the config at another storage
 * address, or making the current server the main one. Back and Next move between stages, and Next
 * on a later stage runs the chosen repair inside a wait dialog through the connected config
 * provider. Construction can fail and close the window at once, which callers can see through
 * IsInit. Meanwhile the current server's adapter addresses are fetched in the background to show a
 * concrete address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.WaitDialog;
using Gardalor.Util;
using Configurator.ConfigStorage;
using static Localization.Strings.Configurator.ConfigStorage;
using NetworkAdapterInfo = Gardalor.NetworkAdapterInfo;

namespace Configurator.ConfigStorage
{
	public partial class StorageIsLostVew
	{
		public static readonly DependencyProperty BackCommandProperty =
			DependencyProperty.Register("BackCommand", typeof(ICommand), typeof(StorageIsLostVew),
				new PropertyMetadata(null));

		public static readonly DependencyProperty NextCommandProperty =
			DependencyProperty.Register("NextCommand", typeof(ICommand), typeof(StorageIsLostVew),
				new PropertyMetadata(null));

		public static readonly DependencyProperty MainStageIsVisibleProperty =
			DependencyProperty.Register("MainStageIsVisible", typeof(bool), typeof(StorageIsLostVew),
				new PropertyMetadata(true));

		public static readonly DependencyProperty TryFindStorageStageIsVisibleProperty =
			DependencyProperty.Register("TryFindStorageStageIsVisible", typeof(bool), typeof(StorageIsLostVew),
				new PropertyMetadata(false));

		public static readonly DependencyProperty SetNewStorageStageIsVisibleProperty =
			DependencyProperty.Register("SetNewStorageStageIsVisible", typeof(bool), typeof(StorageIsLostVew),
				new PropertyMetadata(false));

		public static readonly DependencyProperty ServerIsOffTextProperty =
			DependencyProperty.Register("ServerIsOffText", typeof(string), typeof(StorageIsLostVew),
				new PropertyMetadata(""));

		/// <summary>
		/// Id of the server whose storage address TryFixServer repairs.
		/// </summary>
		private readonly Guid _serverId;
		private readonly AdvancedConfigProvider _connectedConfigProvider;
		private readonly AuthInfo _credentials;

		public ICommand BackCommand
		{
			get { return (ICommand)this.GetValue(BackCommandProperty); }
			set { this.SetValue(BackCommandProperty, value); }
		}
		public ICommand NextCommand
		{
			get { return (ICommand)this.GetValue(NextCommandProperty); }
			set { this.SetValue(NextCommandProperty, value); }
		}
		public bool MainStageIsVisible
		{
			get { return (bool)this.GetValue(MainStageIsVisibleProperty); }
			set { this.SetValue(MainStageIsVisibleProperty, value); }
		}
		public bool TryFindStorageStageIsVisible
		{
			get { return (bool)this.GetValue(TryFindStorageStageIsVisibleProperty); }
			set { this.SetValue(TryFindStorageStageIsVisibleProperty, value); }
		}
		public bool SetNewStorageStageIsVisible
		{
			get { return (bool)this.GetValue(SetNewStorageStageIsVisibleProperty); }
			set { this.SetValue(SetNewStorageStageIsVisibleProperty, value); }
		}
		public string ServerIsOffText
		{
			get { return (string)this.GetValue(ServerIsOffTextProperty); }
			set { this.SetValue(ServerIsOffTextProperty, value); }
		}
		/// <summary>
		/// False when the storage URL could not be read and the constructor already closed the
		/// window.
		/// </summary>
		public bool IsInit { get; private set; }

		public event Action SuccessfullyConnected;

		public StorageIsLostVew(AdvancedConfigProvider connectedConfigProvider, Guid serverId, AuthInfo credentials, StorageStatus storageStatus)
		{
			this.InitializeComponent();
			this._connectedConfigProvider = connectedConfigProvider;
			this._credentials = credentials;
			this._serverId = serverId;
			string connectedStorageUrl;
			try
			{
				// A failure here ends construction early, before any view or command is set up.
				connectedStorageUrl = this._connectedConfigProvider.GetStorageUrl(true);
			}
			catch (ConfigProviderException ex)
			{
				LoggingHelper.Write(ex, "Не удалось получить адрес главного сервера.");
				GUIcommon.ShowInfo(this, String.Format(ServerSettingsDisconnect, credentials.Server));
				this.IsInit = false;
				this.Close();
				return;
			}
			this.IsInit = true;
			this.ServerIsOffText = String.Format(MainServerOffDescr, UrlHelper.GetHostFromUrl(connectedStorageUrl));

			var authHistoryController = new AuthHistoryController();
			authHistoryController.LoadServersHistory();
			this.ServerInfoViewFindStorage.Initialize(authHistoryController,
				new List<string> { });
			this.ServerInfoViewFindStorage.SetFirstAutoSearchElem();
			this.ServerInfoViewSetCurrentMain.Initialize(authHistoryController,
				new List<string> { });
			// Only the set-current-main view is filled from the current server and its
			// credentials; the find-storage view starts from history alone.
			this.ServerInfoViewSetCurrentMain.FillAdaptersListAndSetFirst(credentials.Server, credentials.GetAuthInfo());

			var hostFromUrl = UrlHelper.GetHostFromUrl(credentials.Server);
			this.TextBlockMainCurrentMain.Text = String.Format(MainCurrentMain, hostFromUrl);
			// Not awaited: the host-based text set above stays until an adapter address arrives.
			this.GetAdapterAddress(credentials);

			this.BackCommand = new RelayCommand(this.BackOnClick);
			this.NextCommand = new RelayCommand(this.NextOnClick);
			// With a wrong storage URL on an active storage, the wizard opens on the find-storage
			// stage with Back hidden, so the main stage cannot be reached.
			if (storageStatus.StorageUrlIsWrong && storageStatus.IsActive)
			{
				this.TryFindStorageStageIsVisible = true;
				this.SetNewStorageStageIsVisible = false;
				this.MainStageIsVisible = false;
				this.BackButton.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// async void so the constructor can start it; request failures come back as null, which
		/// leaves the text unchanged.
		/// </summary>
		private async void GetAdapterAddress(AuthInfo credentials)
		{
			var networkAdapterInfos = await this.ReceiveServerNetworkAdapters(credentials.Server, credentials.GetAuthInfo());
			if (networkAdapterInfos != null && networkAdapterInfos.Count > 0)
			{
				var finalIpAddress = string.Empty;
				// Each address is first tried in brackets; a valid bracketed form is kept and the
				// loop goes on, so a later address can replace it. Otherwise an address passing
				// the colon check is taken, and the loop stops once any address has been chosen.
				foreach (var ipAddress in networkAdapterInfos.SelectMany(networkAdapterInfo => networkAdapterInfo.IpAddresses))
				{
					var ipv6Adress = '[' + ipAddress + ']';
					if (MyNetworkTools.IsIpAddress(ipv6Adress))
					{
						finalIpAddress = ipv6Adress;
					}
					else
					{
						if (IsCorrectIpv4Address(ipAddress))
						{
							finalIpAddress = ipAddress;
						}
						if (!string.IsNullOrEmpty(finalIpAddress))
						{
							break;
						}
					}
				}
				if (!string.IsNullOrEmpty(finalIpAddress))
				{
					this.TextBlockMainCurrentMain.Text = String.Format(MainCurrentMain, finalIpAddress);
				}
			}
		}

		private bool IsCorrectIpv4Address(String ipAddress)
		{
			var positions = new List<int>();
			for (int index = 0; index < ipAddress.Length; index++)
			{
				if (ipAddress[index] == ':') positions.Add(index);
			}
			return positions.Count <= 2;
		}

		private Task<List<NetworkAdapterInfo>> ReceiveServerNetworkAdapters(string serverUrl, Gardalor.AuthInfo authInfo)
		{
			try
			{
				// LongRunning asks for a dedicated thread for the blocking request; failures
				// inside are logged and give null instead of a faulted task.
				return Task<List<NetworkAdapterInfo>>.Factory.StartNew(() =>
				{
					try
					{
						return (List<NetworkAdapterInfo>)ServerRequestWrapper.Send(new GetNetworkAdaptersRequest(serverUrl, authInfo));
					}
					catch (Exception ex)
					{
						LoggingHelper.Write(ex, "Ошибка при получении списка адаптеров сервера");
						return null;
					}
				},
					TaskCreationOptions.LongRunning);
			}
			catch (Exception ex)
			{
				LoggingHelper.Write(ex, "Ошибка при получении списка адаптеров сервера");
			}
			// Reached only when starting the task throws; a completed null result keeps the
			// awaiting caller on its no-adapters path.
			return Task.FromResult<List<NetworkAdapterInfo>>(null);
		}

		private void BackOnClick(Object sender)
		{
			// Back on the main stage closes the window; on either other stage it returns to the
			// main stage.
			if (this.MainStageIsVisible)
			{
				this.Close();
				return;
			}
			this.Title = MainServerOff;
			this.MainStageIsVisible = true;
			this.TryFindStorageStageIsVisible = false;
			this.SetNewStorageStageIsVisible = false;
		}

		private void NextOnClick(object sender)
		{
			// On the main stage the radio buttons choose the step: find storage, retry, or, with
			// neither checked, the set-new-main stage.
			if (this.MainStageIsVisible)
			{
				if (this.TryFindMainServerRb.IsChecked == true)
				{
					this.MainStageIsVisible = false;
					this.TryFindStorageStageIsVisible = true;
					this.SetNewStorageStageIsVisible = false;
					this.Title = MainServerOff3;
					return;
				}
				if (this.TryConnectAgainRb.IsChecked == true)
				{
					this.TryConnectAgain();
					return;
				}
				this.Title = MainServerOff4;
				this.MainStageIsVisible = false;
				this.TryFindStorageStageIsVisible = false;
				this.SetNewStorageStageIsVisible = true;
				return;
			}
			// Past the main stage, anything other than the find stage is the set-new-main stage.
			if (this.TryFindStorageStageIsVisible)
			{
				this.OnTryFixServer();
				return;
			}
			this.TryMakeCurrentServerMain();
		}

		private void TryMakeCurrentServerMain()
		{
			// The port comes from the current server URL with 8080 given as default; only the host
			// comes from the adapter picker.
			var port = UrlHelper.GetPortFromUrl(this._credentials.Server, 8080);
			var newServerUrl = MyNetworkTools.GetServerUrl(ServerInfoViewSetCurrentMain.ServerHost, port);
			// Declining leaves the wizard on the same stage.
			if (!GUIcommon.ConfirmDlg(this, String.Format(TrymakeCurrentMainQuest, newServerUrl)))
			{
				return;
			}
			ConfiguratorStorageHelper.WaitDialogWithTryCatch(this.MakeCurrentServerMain(newServerUrl),
				() =>
				{
					GUIcommon.ShowInfo(this, SuccessTryConnect);
					this.Close();
				}, this);
		}

		private WaitDialogAction MakeCurrentServerMain(string newServerUrl)
		{
			return host =>
			{
				this._connectedConfigProvider.MakeCurrentServerMain(newServerUrl);
				return null;
			};
		}

		private void TryConnectAgain()
		{
			// Success raises SuccessfullyConnected without closing; failure shows a message and
			// keeps the window open.
			var storageStatus = ConfiguratorStorageHelper.GetStorageStatus(this, this._connectedConfigProvider);
			if (storageStatus.IsActive)
			{
				this.SuccessfullyConnected?.Invoke();
				return;
			}
			McMessageBox.Show(this, FailMainIsOff);
		}

		private void OnTryFixServer()
		{
			var newServerUrl = this.ServerInfoViewFindStorage.ServerUrl;
			ConfiguratorStorageHelper.WaitDialogWithTryCatch(this.TryFixServer(newServerUrl), this.ShowStatusMessageOnSuccess, this);
		}

		private void ShowStatusMessageOnSuccess()
		{
			// Status is read again after the fix so the message shows whether the new address
			// works; the window closes either way.
			var storageStatus = ConfiguratorStorageHelper.GetStorageStatus(this, this._connectedConfigProvider);
			if (storageStatus.IsActive)
			{
				McMessageBox.Show(this, SuccessTryConnect);
			}
			else
			{
				McMessageBox.Show(this, FailMainIsOff, "", McMessageBoxButton.OK, MessageBoxType.Warning);
			}
			this.Close();
		}

		private WaitDialogAction TryFixServer(string newServerUrl)
		{
			return host =>
			{
				this._connectedConfigProvider.TryFixServer(this._serverId, newServerUrl, false);
				return null;
			};
		}
	}
}
