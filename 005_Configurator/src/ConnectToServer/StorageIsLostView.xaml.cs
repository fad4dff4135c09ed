/*
 * Implements a modal WPF dialog shown when the connected server has lost its storage, along with
 * the helpers that the connection flow calls to open it and related windows.
 * ServerAndStorageProblemsResolver builds an AdvancedConfigProvider from the credentials and
 * passes it to StorageIsLostView. It shows the view only when IsInit is true, and it reports
 * success only if the view raises SuccessfullyConnected. Inside the view, three boolean dependency
 * properties choose the visible stage. The Back and Next commands switch stages, or run one of
 * three operations on worker threads behind a wait dialog: reconnect, repoint to another storage
 * server, or make the current server main. AuthentificationGetter wraps the login dialog, and the
 * two parameter classes carry connection results.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.Util;
using Configurator.Common;
using Configurator.LicenseInstall;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using Configurator.ServerUpdate;
using GUISDK.Controls;
using System.Linq;
using Gardalor;

namespace Configurator.ConnectToServer
{
    /// <summary>
    /// Окно Потеря хранилища
    /// </summary>
    public partial class StorageIsLostView
    {
        /// <summary>
        /// Passed to TryFixServer so the connected provider knows which server record to repair.
        /// </summary>
        private readonly Guid _serverId;
        private readonly IUserInteractiveService _userInteractiveService;
        /// <summary>
        /// Bound to credentials.StorageUrl; it is the provider every stage works through: storage
        /// URL lookup, status checks, TryFixServer and MakeCurrentServerMain.
        /// </summary>
        private readonly AdvancedConfigProvider _connectedConfigProvider;
        private readonly Credentials _credentials;

        /// <summary>
        /// InitializeComponent must run first because the named child controls are used below. If
        /// the main server address cannot be read, the window closes before it is ever shown and
        /// IsInit stays false, so callers must check IsInit before ShowDialog.
        /// </summary>
        internal StorageIsLostView(AdvancedConfigProvider connectedConfigProvider, Guid serverId, Credentials credentials, 
            StorageStatus storageStatus, AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService)
        {
            InitializeComponent();
            _userInteractiveService = userInteractiveService;
            _connectedConfigProvider = connectedConfigProvider;
            _credentials = credentials;
            _serverId = serverId;
            string currentServerUrl;
            try
            {
                // Only ConfigProviderException is handled here; any other exception leaves the
                // constructor and reaches the resolver that created the view.
                currentServerUrl = _connectedConfigProvider.GetStorageUrl(true);
            }
            catch (ConfigProviderException e)
            {
                // если не удалось автоматически подключиться к данному серверу, ничего не делаем, закрываем данное окно
                Logger.LogError(e, "Не удалось получить адрес главного сервера.");
                // The message names the connected server's URL from the credentials, not the main
                // server's, because the main server's address could not be obtained.
                _userInteractiveService.ShowInfo(String.Format(Strings.Configurator.ConfigStorage.ServerSettingsDisconnect, credentials.StorageUrl));
                // Signals the resolver to skip ShowDialog; Close is called on a window that was
                // never shown.
                IsInit = false;
                Close();
                return;
            }

            IsInit = true;
            // Only the host part of the main server URL goes into the "server is off" description.
            string currentMainMachineName = UrlHelper.GetHostFromUrl(currentServerUrl);
            ServerIsOffText = string.Format(Strings.Configurator.ConfigStorage.MainServerOffDescr, currentMainMachineName);
            
            // Both server pickers start with an empty list; the find-storage picker preselects its
            // first auto-search entry.
            ServerInfoViewFindStorage.Initialize(authHistoryController, new List<string>());
            ServerInfoViewFindStorage.SetFirstAutoSearchElem();

            ServerInfoViewSetCurrentMain.Initialize(authHistoryController, new List<string>());
            // Not awaited, so the adapter list of the connected server fills in after the window
            // opens.
            ServerInfoViewSetCurrentMain.FillAdaptersListAsync(credentials.StorageUrl, credentials.AuthInfo);
            string host = UrlHelper.GetHostFromUrl(credentials.StorageUrl);
            // Shows the host name at first; GetAdapterAddressAsync may later replace it with an IP
            // address.
            TextBlockMainCurrentMain.Text = string.Format(Strings.Configurator.ConfigStorage.MainCurrentMain, host);
            // Fire-and-forget: the constructor returns before the lookup completes.
            GetAdapterAddressAsync(credentials);

            BackCommand = new RelayCommand(BackOnClick);
            NextCommand = new RelayCommand(NextOnClickAsync);

            // When the stored storage URL is wrong but the storage is active, the dialog opens
            // straight on the find-storage stage and hides Back. Otherwise the property defaults
            // leave only the main stage visible.
            if (storageStatus.StorageUrlIsWrong && storageStatus.IsActive)
            {
                TryFindStorageStageIsVisible = true;
                SetNewStorageStageIsVisible = false;
                MainStageIsVisible = false;
                BackButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// async void: the adapter lookup runs after the constructor returns and rewrites the third
        /// option's text from host name to address once it completes. An exception from the awaited
        /// task is logged and, like an empty or null adapter list, keeps the host name.
        /// </summary>
        private async void GetAdapterAddressAsync(Credentials credentials)
        {
            List<NetworkAdapterInfo> serverNetworkAdapters;
            try
            {
                serverNetworkAdapters = await ReceiveServerNetworkAdaptersAsync(credentials.StorageUrl, credentials.AuthInfo);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Ошибка при получении списка адаптеров сервера");
                return;
            }
            // A null list comes from ReceiveServerNetworkAdaptersAsync when starting the request
            // fails; null and empty both keep the host name.
            if (serverNetworkAdapters != null && serverNetworkAdapters.Count > 0)
            {
                string ipAdderess = string.Empty; 
                foreach (string ipAddress in serverNetworkAdapters.SelectMany(networkAdapterInfo => networkAdapterInfo.IpAddresses))
                {
                    var ip = "[" + ipAddress + "]";
                    if (ip.IsValidIpV6())
                    {
                        ipAdderess = ip;
                    }
                    else
                    {
                        if (IsCorrectIpv4Address(ipAddress))
                        {
                            ipAdderess = ipAddress;
                        }
                        // Also stops the loop when the current string fails the colon test but an
                        // earlier IPv6 value is already stored; that earlier value is then kept.
                        if (!string.IsNullOrEmpty(ipAdderess))
                        {
                            break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(ipAdderess))
                {
                    TextBlockMainCurrentMain.Text = string.Format(Strings.Configurator.ConfigStorage.MainCurrentMain, ipAdderess);
                }
            }
        }

        private bool IsCorrectIpv4Address(string ipAddress)
        {
            List<int> indices = new List<int>();
            for (var i = 0; i < ipAddress.Length; i++)
            {
                if (ipAddress[i] == ':')
                {
                    indices.Add(i);
                }
            }
            // у ipv4 адреса не больше двух знаков ':'
            return indices.Count <= 2;
        }

        /// <summary>
        /// The request runs on a LongRunning task, and its response is cast to the adapter list. An
        /// exception thrown inside the lambda surfaces when the task is awaited, not in this catch,
        /// which only covers starting the task.
        /// </summary>
        private Task<List<NetworkAdapterInfo>> ReceiveServerNetworkAdaptersAsync(string serverUrl, AuthInfo authInfo)
        {
            try
            {
                return Task<List<NetworkAdapterInfo>>.Factory.StartNew(
                    () => (List<NetworkAdapterInfo>) RequestSender.SendServerRequest(new GetNetworkAdaptersRequest(serverUrl, authInfo)), TaskCreationOptions.LongRunning);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Ошибка при получении списка адаптеров сервера");
            }

            // Reached only after a logged start failure; it gives the caller a completed task with
            // a null result.
            return Task.FromResult((List<NetworkAdapterInfo>) null);
        }

        /// <summary>
        /// On the main stage Back closes the dialog. From either other stage it returns to the main
        /// stage and restores the main title.
        /// </summary>
        private void BackOnClick(object sender)
        {
            if(MainStageIsVisible)
            {
                Close();
                return;
            }

            Title = Strings.Configurator.ConfigStorage.MainServerOff;
            MainStageIsVisible = true;
            TryFindStorageStageIsVisible = false;
            SetNewStorageStageIsVisible = false;
        }

        /// <summary>
        /// async void command handler. The visible stage decides the action. On the main stage, the
        /// find-storage radio is checked first, then reconnect; any other choice falls through to
        /// the make-current-main stage.
        /// </summary>
        private async void NextOnClickAsync(object sender)
        {
            if (MainStageIsVisible)
            {
                if (TryFindMainServerRb.IsChecked == true)
                {
                    MainStageIsVisible = false;
                    TryFindStorageStageIsVisible = true;
                    SetNewStorageStageIsVisible = false;
                    Title = Strings.Configurator.ConfigStorage.MainServerOff3;
                }
                else if (TryConnectAgainRb.IsChecked == true)
                {
                    // Runs directly from the main stage without changing stage; the dialog closes
                    // only through the SuccessfullyConnected handler.
                    await TryConnectAgainAsync();
                }
                else
                {
                    Title = Strings.Configurator.ConfigStorage.MainServerOff4;
                    MainStageIsVisible = false;
                    TryFindStorageStageIsVisible = false;
                    SetNewStorageStageIsVisible = true;
                }
            }
            else if (TryFindStorageStageIsVisible)
            {
                // Find-storage stage: repoint the connected server to the storage server entered
                // there.
                await OnTryFixServerAsync();
            }
            else
            {
                // Only the set-new-storage stage remains here.
                await TryMakeCurrentServerMainAsync();
            }
        }

        private async Task TryMakeCurrentServerMainAsync()
        {
            int port = UrlHelper.GetPortFromUrl(_credentials.StorageUrl, 8080);
            string ipAddress = ServerInfoViewSetCurrentMain.ServerHost;
            string newServerUrl = UrlTools.CreateUrlFromMachineNameAndPort(ipAddress, port);

            // The user confirms first; declining leaves the dialog open on this stage.
            if (!_userInteractiveService.CanMakeServerMain(newServerUrl))
            {
                return;
            }

            var waitDialog = new WaitDialogWithoutAction();
            waitDialog.Show(true);
            // The wait dialog is prepared for five steps and passed into MakeCurrentServerMain,
            // which reports its progress on it.
            waitDialog.PrepareForLongOperations(5, string.Empty);
            try
            {
                await Task.Run(() => { _connectedConfigProvider.MakeCurrentServerMain(newServerUrl, waitDialog); });
                _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.SuccessTryConnect);
                // The window closes only after success. Errors show their message and keep the
                // dialog open for another try.
                Close();
            }
            catch (ConfigProviderException e)
            {
                _userInteractiveService.ShowInfo(e.Message);
            }
            catch (MeaninglessException)
            {
                // Returns silently; the finally block still closes the wait dialog.
                return;
            }
            catch (Exception e)
            {
                _userInteractiveService.ShowInfo(e.Message);
            }
            finally
            {
                waitDialog.Close();
            }
        }

        /// <summary>
        /// The status check runs on a worker thread. If the storage is active,
        /// SuccessfullyConnected is raised on the UI thread through InvokeIfRequired. The
        /// resolver's handler then closes the window and records success. Errors are only logged
        /// and the dialog stays open.
        /// </summary>
        private async Task TryConnectAgainAsync()
        {
            var waitDialog = new WaitDialogWithoutAction();
            waitDialog.ShowAndRun(1, Strings.Configurator.ConfiguratorMain.ConnectingToServer, true, "");
            
            try
            {
                await Task.Run(() =>
                {
                    // пытаемся определить статус хранилища
                    var storageStatus = ConfiguratorStorageHelper.GetStorageStatus(_connectedConfigProvider);
                    if (storageStatus.IsActive)
                    {
                        Invoking.InvokeIfRequired(() => SuccessfullyConnected?.Invoke());
                    }
                    else
                    {
                        // Called from the worker thread inside Task.Run, unlike the success
                        // branch.
                        _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.FailMainIsOff);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.LogError(e, "error while try connect again");
            }
            finally
            {
                waitDialog.Close();
            }
        }

        /// <summary>
        /// Reads the full configuration from the server URL entered on the find-storage stage. It
        /// passes that configuration, with _serverId, to TryFixServer on the connected provider,
        /// then rechecks storage status and reports the result.
        /// </summary>
        private async Task OnTryFixServerAsync()
        {
            string newServerUrl = ServerInfoViewFindStorage.ServerUrl;
            var waitDialog = new WaitDialogWithoutAction();
            // Two steps: the first reads the new server's configuration, and StartLongOperation
            // below starts the second, which sends it to the current server.
            waitDialog.ShowAndRun(2, MultiServersOperationsStrings.GetSystemInfoByServer(newServerUrl), true, "");

            try
            {
                await Task.Run(() =>
                {
                    var newStorageProvider = new AdvancedConfigProvider(newServerUrl, _credentials.AuthInfo);
                    CommonConfig commonConfig = newStorageProvider.GetFullConfig();
                    waitDialog.StartLongOperation(MultiServersOperationsStrings.SendStorageInfoToCurrentServer);
                    _connectedConfigProvider.TryFixServer(_serverId, newServerUrl, commonConfig, waitDialog, true);

                    // пытаемся определить статус хранилища
                    var storageStatus = ConfiguratorStorageHelper.GetStorageStatus(_connectedConfigProvider);
                    if (storageStatus.IsActive)
                    {
                        _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.SuccessTryConnect);
                    }
                    else
                    {
                        _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.FailMainIsOff);
                    }

                });
                // Reached whether the recheck shows active or not, as long as nothing threw. This
                // path never raises SuccessfullyConnected, so TryFixStorageIsLostProblem returns
                // false after it.
                Close();
            }
            catch (ConfigProviderException e)
            {
                _userInteractiveService.ShowInfo(e.Message);
            }
            catch (MeaninglessException)
            {
                // Returns silently; the wait dialog is still closed by finally.
                return;
            }
            catch (Exception e)
            {
                _userInteractiveService.ShowInfo(e.Message);
            }
            finally
            {
                waitDialog.Close();
            }
        }

        public ICommand BackCommand
        {
            get { return (ICommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }

        /// <summary>
        /// Null until the constructor assigns a RelayCommand bound to BackOnClick.
        /// </summary>
        public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register(
            "BackCommand", typeof(ICommand), typeof(StorageIsLostView), new PropertyMetadata(null));

        public ICommand NextCommand
        {
            get { return (ICommand)GetValue(NextCommandProperty); }
            set { SetValue(NextCommandProperty, value); }
        }

        public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register(
            "NextCommand", typeof(ICommand), typeof(StorageIsLostView), new PropertyMetadata(null));

        public bool MainStageIsVisible
        {
            get { return (bool)GetValue(MainStageIsVisibleProperty); }
            set { SetValue(MainStageIsVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the main stage is visible unless the constructor switches to
        /// find-storage.
        /// </summary>
        public static readonly DependencyProperty MainStageIsVisibleProperty = DependencyProperty.Register(
            "MainStageIsVisible", typeof(bool), typeof(StorageIsLostView), new PropertyMetadata(true));

        public bool TryFindStorageStageIsVisible
        {
            get { return (bool)GetValue(TryFindStorageStageIsVisibleProperty); }
            set { SetValue(TryFindStorageStageIsVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to false; set to true by the constructor for a wrong URL on an active storage,
        /// or by Next.
        /// </summary>
        public static readonly DependencyProperty TryFindStorageStageIsVisibleProperty = DependencyProperty.Register(
            "TryFindStorageStageIsVisible", typeof(bool), typeof(StorageIsLostView), new PropertyMetadata(false));

        public bool SetNewStorageStageIsVisible
        {
            get { return (bool)GetValue(SetNewStorageStageIsVisibleProperty); }
            set { SetValue(SetNewStorageStageIsVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to false; only Next with neither of the first two radios checked sets it to
        /// true.
        /// </summary>
        public static readonly DependencyProperty SetNewStorageStageIsVisibleProperty = DependencyProperty.Register(
            "SetNewStorageStageIsVisible", typeof(bool), typeof(StorageIsLostView), new PropertyMetadata(false));

        public string ServerIsOffText
        {
            get { return (string)GetValue(ServerIsOffTextProperty); }
            set { SetValue(ServerIsOffTextProperty, value); }
        }

        /// <summary>
        /// Filled once in the constructor with the main server's host name.
        /// </summary>
        public static readonly DependencyProperty ServerIsOffTextProperty = DependencyProperty.Register(
            "ServerIsOffText", typeof(string), typeof(StorageIsLostView), 
            new PropertyMetadata(String.Empty));

        /// <summary>
        /// Raised only by TryConnectAgainAsync, on the UI thread, when the storage reports active.
        /// </summary>
        public event Action SuccessfullyConnected;

        /// <summary>
        /// False when the constructor closed the window because the main server address could not
        /// be read.
        /// </summary>
        public bool IsInit { get; private set; }
    }

    /// <summary>
    /// Диалог аутентификации 
    /// </summary>
    internal class AuthentificationGetter : IAuthentificationGetter
    {
        /// <summary>
        /// Kept so that SaveLastCredentials saves from the same dialog TryGetCredentials showed.
        /// </summary>
        private ConnectToServerView _connectToServerView;

        /// <summary>
        /// Shows the login dialog modally, prefilled when current credentials exist. Because ??
        /// binds tighter than ?:, a null DialogResult counts as acceptance. Only an explicit false
        /// returns null.
        /// </summary>
        public Credentials TryGetCredentials(Credentials currentCredentials,
            AuthHistoryController authHistoryController)
        {
            _connectToServerView = new ConnectToServerView(authHistoryController, new AdditionalParameters())
            {
                Title = Strings.Configurator.ConfigStorage.ConfName
            };

            if (currentCredentials != null)
            {
                _connectToServerView.SetCredentialsAndLoadLastPass(currentCredentials, true);
            }

            _connectToServerView.ShowDialog();
            return _connectToServerView.DialogResult ?? true ? _connectToServerView.Credentials : null;
        }

        /// <summary>
        /// If TryGetCredentials has not run, a new unshown dialog is created just to call
        /// SaveLastConnectionData.
        /// </summary>
        public void SaveLastCredentials(AuthHistoryController authHistoryController)
        {
            if (_connectToServerView == null)
            {
                _connectToServerView = new ConnectToServerView(authHistoryController, new AdditionalParameters());
            }

            _connectToServerView.SaveLastConnectionData();    
        }
    }

    internal class ServerAndStorageProblemsResolver : IServerAndStorageProblemsResolver
    {
        private readonly IUserInteractiveService _userInteractiveService;

        public ServerAndStorageProblemsResolver(IUserInteractiveService userInteractiveService)
        {
            _userInteractiveService = userInteractiveService;
        }

        /// <summary>
        /// Returns false without contacting the server when the user declines; otherwise it returns
        /// the request's outcome.
        /// </summary>
        public async Task<bool> TryUnblockServerAsync(Credentials credentials)
        {
            var canUnblockServer = _userInteractiveService.CanUnblockServer();
            bool successfulUnlock = false;
            if (canUnblockServer)
            {
                successfulUnlock = await TrySendUnblockRequest(credentials);
            }

            return successfulUnlock;
        }

        /// <summary>
        /// Creates a provider for the credentials' URL and the dialog, and subscribes a handler
        /// that closes the dialog and sets the captured flag. It shows the dialog only when IsInit
        /// is true, then returns the flag after the modal dialog ends.
        /// </summary>
        public bool TryFixStorageIsLostProblem(Credentials credentials, StorageStatus storageStatus, 
            Guid serverId, AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService)
        {
            var connectedConfigProvider = new AdvancedConfigProvider(credentials.StorageUrl, credentials.AuthInfo);
            var storageIsLostView = new StorageIsLostView(connectedConfigProvider, serverId, credentials, storageStatus,
                authHistoryController, userInteractiveService);

            bool successfullyConnected = false;
            storageIsLostView.SuccessfullyConnected += () =>
            {
                storageIsLostView.Close();
                successfullyConnected = true;
            };
            if (storageIsLostView.IsInit)
            {
                storageIsLostView.ShowDialog();
            }

            return successfullyConnected;
        }

        /// <summary>
        /// Follows the same pattern as TryFixStorageIsLostProblem with StorageLicenceLost: the
        /// result is true only if its SuccessfullyConnected fired before the modal dialog closed.
        /// </summary>
        public bool TryFixStorageWithoutLicenceProblem(Credentials credentials, StorageStatus storageStatus, 
            AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService)
        {
            var connectedConfigProvider = new AdvancedConfigProvider(credentials.StorageUrl, credentials.AuthInfo);
            var storageIsLostView = new StorageLicenceLost(connectedConfigProvider, credentials, storageStatus,
                authHistoryController, userInteractiveService);

            bool successfullyConnected = false;
            storageIsLostView.SuccessfullyConnected += () =>
            {
                storageIsLostView.Close();
                successfullyConnected = true;
            };
            if (storageIsLostView.IsInit)
            {
                storageIsLostView.ShowDialog();
            }

            return successfullyConnected;
        }

        /// <summary>
        /// Builds a modal, fixed-size window owned by the active window that hosts the server
        /// update control. The server list comes from the storage config, and the storage id
        /// selects the initial server.
        /// </summary>
        public void TryUpdateServers(Credentials credentials, StorageConnectionParams storageConnectionParams)
        {
            var mcWindow = new McStyledWindow
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = AncestorHelper.FindActiveWindow(),
                Title = Strings.Configurator.ServerUpdate.Servers
            };
            var serversSettings = storageConnectionParams.CommonConfig.Servers.ToList();
            Guid selectedServerId = storageConnectionParams.StorageId;
            var serversUpdateModel = ServersUpdateModel.CreateAndRun(serversSettings, credentials.AuthInfo);
            var serversUpdating = new ServersUpdating();
            var serverUpdateControlViewModel = ServerUpdateControlViewModel.CreateAndRun(serversUpdateModel, 
                serversUpdating.ServersUpdateControl, selectedServerId);
            serversUpdating.ServersUpdateControl.DataContext = serverUpdateControlViewModel;
            mcWindow.Content = serversUpdating;
            mcWindow.ShowDialog();
        }

        /// <summary>
        /// Checks admin rights first; without them it returns Failed. In command-line
        /// install-license mode, the installer starts without asking. Otherwise the user must
        /// confirm, and declining returns Cancelled.
        /// </summary>
        public LicenseInstallationStatus TryInstallLicense(Credentials credentials, IUserInteractiveService userInteractiveService)
        {
            if (!CheckAdminCredentials(credentials, userInteractiveService))
            {
                return LicenseInstallationStatus.Failed;
            }

            var installLicMode = CommandLineArgs.Create().InstallLicMode;
            if (installLicMode)
            {
                Logger.LogInfo("Режим установки лицензии.");
            }

            if (installLicMode)
            {
                return LicenseInstall.LicenseInstallerConstructor.CreateAndStart(credentials.MachineName, credentials.MainSecServerPort, credentials.AuthInfo);
            }

            if (GUIcommon.ConfirmDlg(null, Strings.Configurator.ConfiguratorMain.LicenceNotFoundConfDialog,
                Strings.Configurator.ConfiguratorMain.LicenceNotFoundConfDialogTitle))
            {
                return LicenseInstall.LicenseInstallerConstructor.CreateAndStart(credentials.MachineName, credentials.MainSecServerPort, credentials.AuthInfo);

            }

            return LicenseInstallationStatus.Cancelled;
        }

        /// <summary>
        /// authOk becomes true only when the request returns no exception. Authentication-type
        /// errors also show a no-rights message; any other error just yields false. The lambda
        /// always returns true to the WaitDialog.
        /// </summary>
        private bool CheckAdminCredentials(Credentials credentials, IUserInteractiveService userInteractiveService)
        {
            bool authOk = false;
            new WaitDialog(null, Strings.Configurator.ConfiguratorMain.ConnectingToServer, (host) =>
            {
                Exception e = RequestSender.SendRequest(new CheckCanConfigureCommand(credentials.StorageUrl, credentials.AuthInfo));
                authOk = e == null;
                if(e != null)
                {
                    if (e.IsOfType(typeof(ServerNotAuthentificatedException)) ||
                       e.IsOfType(typeof(ConfigStorageAuthException)) ||
                       e.IsOfType(typeof(ConfigProviderAuthException)))
                    {
                        userInteractiveService.ShowInfo(Strings.Configurator.LicenseInstallWindow.UserHasNoRightsToInstallLicence);
                    }
                }

                return true;
            }).Run();
            return authOk;
        }

        /// <summary>
        /// The unblock URL is built from MachineName and MainSecServerPort, not from StorageUrl. A
        /// returned exception is logged and reported as false.
        /// </summary>
        private async Task<bool> TrySendUnblockRequest(Credentials credentials)
        {
            string serverUrl = UrlTools.CreateUrlFromMachineNameAndPort(credentials.MachineName, credentials.MainSecServerPort);
            Exception ex = await UnblockServerCommand(serverUrl);
            if (ex != null)
            {
                Logger.LogError(ex, "Не удалось разблокировать сервер");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Here SendRequest returns the failure as an exception value rather than throwing it; null
        /// means success. It runs on a LongRunning task.
        /// </summary>
        private async Task<Exception> UnblockServerCommand(string serverUrl)
        {
            return await Task.Factory.StartNew(
                () =>
                        RequestSender.SendRequest(new UnblockServerRequest(serverUrl)), TaskCreationOptions.LongRunning);
        }
    }

    /// <summary>
    /// Immutable result of a server connection attempt; all values are set once in the constructor.
    /// </summary>
    internal class ServerConnectionParams
    {
        public ServerConnectionStatus Status { get; }
        public string ErrorStr { get; }
        public ServerInfoEx ServerInfo { get; }

        public ServerConnectionParams(ServerConnectionStatus status, string errorStr, ServerInfoEx serverInfo)
        {
            Status = status;
            ErrorStr = errorStr;
            ServerInfo = serverInfo;
        }
    }

    /// <summary>
    /// Immutable result of a storage connection attempt; TryUpdateServers reads its
    /// CommonConfig.Servers and StorageId.
    /// </summary>
    internal class StorageConnectionParams
    {
        public StorageConnectionStatus Status { get; }
        public CommonConfig CommonConfig { get; }
        public StorageStatus StorageStatus { get; }
        public Guid StorageId { get; }

        public StorageConnectionParams(StorageConnectionStatus status, CommonConfig config, StorageStatus storageStatus, Guid storageId)
        {
            Status = status;
            CommonConfig = config;
            StorageStatus = storageStatus;
            StorageId = storageId;
        }
    }
}
