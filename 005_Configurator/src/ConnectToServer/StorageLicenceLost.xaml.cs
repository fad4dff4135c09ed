/*
 * Two-page window for a lost main server licence or a wrong main server address. The first page
 * offers three choices: install a licence on the main server, retry the connection, or go to the
 * second page. The second page makes the currently connected server the main one. The constructor
 * reads the main server URL and fills the host, port and page texts, then starts a background
 * adapter lookup that may later replace the shown address. The two visibility properties are the
 * page switch that the command handlers read and flip, and long operations run off the UI thread
 * behind a wait dialog.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.Util;
using Configurator.Common;
using Configurator.LicenseInstall;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Configurator.ConnectToServer
{
	public partial class StorageLicenceLost : Window
	{
		/// <summary>
		/// Bound commands for the Back and Next buttons, assigned in the constructor only after the
		/// main server URL was read.
		/// </summary>
		public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register(
			nameof(BackCommand),
			typeof(ICommand),
			typeof(StorageLicenceLost));

		public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register(
			nameof(NextCommand),
			typeof(ICommand),
			typeof(StorageLicenceLost));

		/// <summary>
		/// Page switch: the first page is visible by default, and the constructor and both handlers
		/// always set this and SetNewStorageStageIsVisible to opposite values.
		/// </summary>
		public static readonly DependencyProperty MainStageIsVisibleProperty = DependencyProperty.Register(
			nameof(MainStageIsVisible),
			typeof(bool),
			typeof(StorageLicenceLost),
			new PropertyMetadata(true));

		public static readonly DependencyProperty SetNewStorageStageIsVisibleProperty = DependencyProperty.Register(
			nameof(SetNewStorageStageIsVisible),
			typeof(bool),
			typeof(StorageLicenceLost),
			new PropertyMetadata(false));

		public static readonly DependencyProperty ServerIsOffTextProperty = DependencyProperty.Register(
			nameof(ServerIsOffText),
			typeof(string),
			typeof(StorageLicenceLost),
			new PropertyMetadata(string.Empty));

		private readonly AdvancedConfigProvider _connectedConfigProvider;
		private readonly ServerCredentials _credentials;
		private readonly IUserInteractiveService _userInteractiveService;
		/// <summary>
		/// Host and port of the main server, passed to the licence installer; they keep their
		/// default values when the constructor stops early.
		/// </summary>
		private readonly string _storageIp;
		private readonly int _storagePort;

		public ICommand BackCommand
		{
			get => (ICommand) GetValue(BackCommandProperty);
			set => SetValue(BackCommandProperty, value);
		}

		public ICommand NextCommand
		{
			get => (ICommand) GetValue(NextCommandProperty);
			set => SetValue(NextCommandProperty, value);
		}

		public bool MainStageIsVisible
		{
			get => (bool) GetValue(MainStageIsVisibleProperty);
			set => SetValue(MainStageIsVisibleProperty, value);
		}

		public bool SetNewStorageStageIsVisible
		{
			get => (bool) GetValue(SetNewStorageStageIsVisibleProperty);
			set => SetValue(SetNewStorageStageIsVisibleProperty, value);
		}

		public string ServerIsOffText
		{
			get => (string) GetValue(ServerIsOffTextProperty);
			set => SetValue(ServerIsOffTextProperty, value);
		}

		/// <summary>
		/// False when the main server URL could not be read; the window is then already closed and
		/// has no commands.
		/// </summary>
		public bool IsInit { get; private set; }

		public event Action SuccessfullyConnected;

		internal StorageLicenceLost(AdvancedConfigProvider connectedConfigProvider, ServerCredentials credentials, StorageStatus storageStatus, AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService)
		{
			InitializeComponent();
			DataContext = this;
			_connectedConfigProvider = connectedConfigProvider;
			_credentials = credentials;
			_userInteractiveService = userInteractiveService;

			string storageUrl;
			try
			{
				storageUrl = _connectedConfigProvider.GetStorageUrl(true);
			}
			catch (ConfigProviderException e)
			{
				ErrorLogger.LogError(e, "Не удалось получить адрес главного сервера.");
				_userInteractiveService.ShowInfo(string.Format(Localization.Strings.Configurator.ConfigStorage.ServerSettingsDisconnect, credentials.GetServerUrl()));
				// On this path nothing else is set up: commands, page texts and the storage fields
				// stay unset.
				IsInit = false;
				Close();
				return;
			}

			IsInit = true;

			_storageIp = UrlHelper.GetHostFromUrl(storageUrl);
			ServerIsOffText = string.Format(Localization.Strings.Configurator.ConfigStorage.MainServerLicenceOffDescr, _storageIp);
			// 8080 is passed as the fallback port for the storage URL.
			_storagePort = UrlHelper.GetPortFromUrl(storageUrl, 8080);

			// На второй странице (установка нового сервера) отображаем серверы в локальной сети, там где лежит приложение,
			// так как мы считаем что текущий(новый) сервер будет установлен в той же сети
			ServerInfoViewSetCurrentMain.Initialize(authHistoryController, new List<string>());
			// Получаем адаптеры для текущего сервера
			ServerInfoViewSetCurrentMain.FillAdaptersListAsync(credentials.GetServerUrl(), credentials.GetAuthInfo());

			// The current server's host is shown at once; GetAdapterAddressAsync may later
			// overwrite this text with an address from the server's adapters.
			string currentServerIp = UrlHelper.GetHostFromUrl(credentials.GetServerUrl());
			TextBlockMainCurrentMain.Text = string.Format(Localization.Strings.Configurator.ConfigStorage.MainCurrentMain, currentServerIp);

			// Not awaited: it keeps running after the constructor returns and catches its own
			// errors.
			GetAdapterAddressAsync(credentials);

			// устанавливаем слушатель кнопок
			BackCommand = new RelayCommand(BackOnClick);
			NextCommand = new RelayCommand(NextOnClickAsync);

			// Если адрес главного сервера неверен, а текущий сервер активен,
			// сразу переходим на вторую страницу мастера
			if (storageStatus.StorageUrlIsWrong && storageStatus.IsActive)
			{
				// Back is hidden so that, in this case, the user cannot step back to the first
				// page.
				SetNewStorageStageIsVisible = true;
				MainStageIsVisible = false;
				BackButton.Visibility = Visibility.Hidden;
			}
		}

		private async void GetAdapterAddressAsync(ServerCredentials credentials)
		{
			List<NetworkAdapterInfo> networkAdapterInfoCollection;
			try
			{
				networkAdapterInfoCollection = await ReceiveServerNetworkAdaptersAsync(credentials.GetServerUrl(), credentials.GetAuthInfo());
			}
			catch (Exception e)
			{
				ErrorLogger.LogError(e, @"Ошибка при получении списка адаптеров сервера");
				return;
			}
			if (networkAdapterInfoCollection == null || networkAdapterInfoCollection.Count <= 0)
			{
				return;
			}

			// получаем все ip адреса в одной коллеции
			var ipAddresses = networkAdapterInfoCollection.SelectMany(networkAdapterInfo => networkAdapterInfo.IpAddresses);
			string ip = string.Empty;
			// обходим все сетевые адаптеры и фильтруем неподходящие адреса
			// а если таких не нашлось берем на выбор ipv4
			foreach (var ipAddress in ipAddresses)
			{
				// The brackets are added before the link-local check and stay in the displayed
				// value.
				string ipForFindLinkLocalAddress = '[' + ipAddress + ']';
				if (NetworkAddressHelper.IsLinkLocalAddress(ipForFindLinkLocalAddress))
				{
					ip = ipForFindLinkLocalAddress;
				}
				else
				{
					if (IsCorrectIpv4Address(ipAddress))
					{
						ip = ipAddress;
					}
					if (!string.IsNullOrEmpty(ip))
					{
						break;
					}
				}
			}

			// если какой-то адрес нашелся то пишем его на первую страницу
			if (!string.IsNullOrEmpty(ip))
			{
				TextBlockMainCurrentMain.Text = string.Format(Localization.Strings.Configurator.ConfigStorage.MainCurrentMain, ip);
			}

		}

		private bool IsCorrectIpv4Address(string ipAddress)
		{
			var colons = new List<int>();
			for (var i = 0; i < ipAddress.Length; i++)
			{
				if (ipAddress[i] == ':')
				{
					colons.Add(i);
				}
			}
			return colons.Count <= 2;
		}

		/// <summary>
		/// Sends the adapter request as a long-running task. The catch only sees errors raised
		/// while starting the task; errors from the request itself come out when the task is
		/// awaited, where GetAdapterAddressAsync catches them.
		/// </summary>
		private Task<List<NetworkAdapterInfo>> ReceiveServerNetworkAdaptersAsync(string serverUrl, AuthInfo authInfo)
		{
			try
			{
				return Task<List<NetworkAdapterInfo>>.Factory.StartNew(
					() => (List<NetworkAdapterInfo>) ServerRequestService.SendRequest(new GetNetworkAdaptersRequest(serverUrl, authInfo)),
					TaskCreationOptions.LongRunning);
			}
			catch (Exception e)
			{
				ErrorLogger.LogError(e, @"Ошибка при получении списка адаптеров сервера");
				return Task.FromResult<List<NetworkAdapterInfo>>(null);
			}
		}

		/// <summary>
		/// Обработка кнопки Назад
		/// </summary>
		private void BackOnClick(object sender)
		{
			// On the first page Back closes the window; on the second page it returns to the first
			// page and restores its title.
			if (MainStageIsVisible)
			{
				Close();
			}
			else
			{
				Title = Localization.Strings.Configurator.ConfigStorage.MainServerOff;

				MainStageIsVisible = true;
				SetNewStorageStageIsVisible = false;
			}
		}

		/// <summary>
		/// Обработка кнопки Далее
		/// </summary>
		private async void NextOnClickAsync(object sender)
		{
			// на первой странице
			if (MainStageIsVisible)
			{
				// Ставим лицензии
				if (TryAddLicenceMainServer.IsChecked == true)
				{
					// Starts the licence installer for the main server's host and port, using the
					// current server's auth info; this window stays open.
					LicenseInstallerConstructor.CreateAndStart(_storageIp, _storagePort, _credentials.GetAuthInfo());
				}
				// Пробуем подключиться, может основной сервер все таки включили
				else if (TryConnectAgainRb.IsChecked == true)
				{
					await TryConnectAgainAsync();
				}
				// Переходим на страницу установки нового сервера
				else
				{
					Title = Localization.Strings.Configurator.ConfigStorage.MainServerOff4;
					MainStageIsVisible = false;
					SetNewStorageStageIsVisible = true;
				}
			}
			// Нажмта кнопка на второй странице - Установить
			else
			{
				// On the second page, Next makes the current server the main one.
				await TryMakeCurrentServerMainAsync();
			}
		}

		/// <summary>
		/// Checks the main server in a background task behind a wait dialog. On success it only
		/// raises SuccessfullyConnected and does not close this window itself; otherwise it shows
		/// an info message. The finally block closes the dialog on every path.
		/// </summary>
		private async Task TryConnectAgainAsync()
		{
			var waitDialog = new WaitDialogWithoutAction();
			waitDialog.ShowAndRun(1,
				Localization.Strings.Configurator.ConfiguratorMain.ConnectingToServer, true, "");
			try
			{
				bool isLicenseActive = false;
				// The check blocks on a network request, so it runs on the thread pool; after the
				// await, execution returns to the UI thread to raise the event or show the
				// message.
				await Task.Run(() => { isLicenseActive = IsStorageLicenseActive(); });
				if (isLicenseActive)
				{
					SuccessfullyConnected?.Invoke();
				}
				else
				{
					_userInteractiveService.ShowInfo(Localization.Strings.Configurator.ConfigStorage.FailMainIsOff);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.LogError(ex, "error while try connect again");
			}
			finally
			{
				waitDialog.Close();
			}
		}

		/// <summary>
		/// True only when the server answers with a ServerInfoEx whose state is not LicenseExpired.
		/// Any other response type, a null response or any exception gives false. The storage URL
		/// is read again on each call.
		/// </summary>
		private bool IsStorageLicenseActive()
		{
			try
			{
				var url = _connectedConfigProvider.GetStorageUrl(true);
				using (var serverInfoService = new ServerRequestService(new ServerInfoRequest(url)))
				{
					var value = serverInfoService.GetResponse() as ServerInfoEx;
					if (value != null && value.ServerState != ServerStates.LicenseExpired)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}

			return false;
		}

		/// <summary>
		/// Builds the new main server URL from the host chosen on the second page and the current
		/// server's port. It asks the user to confirm, then runs the change in a background task
		/// that gets the wait dialog for progress. Only success shows a message and closes the
		/// window. A MeaninglessException is dropped silently, any other error is shown, and in
		/// both cases the window stays open for another try.
		/// </summary>
		private async Task TryMakeCurrentServerMainAsync()
		{
			int port = UrlHelper.GetPortFromUrl(_credentials.GetServerUrl(), 8080);
			string host = ServerInfoViewSetCurrentMain.ServerHost;
			string newServerUrl = NetworkAddressHelper.BuildUrl(host, port);

			// выводим предупреждение о том что главный сервер будет изменен
			if (!_userInteractiveService.CanMakeServerMain(newServerUrl))
			{
				return;
			}

			var waitDialog = new WaitDialogWithoutAction();
			waitDialog.Show(true);
			waitDialog.PrepareForLongOperations(5, string.Empty);
			
			try
			{
				await Task.Run(() => _connectedConfigProvider.MakeCurrentServerMain(newServerUrl, waitDialog));
				_userInteractiveService.ShowInfo(Localization.Strings.Configurator.ConfigStorage.SuccessTryConnect);
				Close();
			}
			catch (ConfigProviderException ex)
			{
				_userInteractiveService.ShowInfo(ex.Message);
			}
			catch (MeaninglessException)
			{
			}
			catch (Exception ex)
			{
				_userInteractiveService.ShowInfo(ex.Message);
			}
			finally
			{
				waitDialog.Close();
			}
		}
	}
}
