/*
 * Code-behind for a WPF server-options panel. It lists the configured servers, polls their state
 * on a background thread, and runs per-server commands against the config storage. Initialize
 * builds a config provider and reads the storage id, then starts CheckServerStates. Each poll
 * cycle checks the license limit, fetches storage connection times, and runs one task per list
 * item that queries the server and its self-diagnostics before repainting the item on the UI
 * thread. The poll results are kept in shared fields that SetSelectedServerState turns into the
 * bound status properties. Commands that change topology finish through RestartConfigurator, and
 * polling runs until StopServersUpdating sets the termination flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Handler;
using Gardalor.Util;
using Gardalor.Config;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Themes;
using Localization;
using Configurator.LicenseInstall;
using Configurator.ServerUpdate;
using AdvancedConfigProvider = Configurator.Common.AdvancedConfigProvider;
using Strings = Localization.Strings;
using WaitDialogWithoutAction = Configurator.Common.WaitDialogWithoutAction;
using UserInteractiveService = Configurator.Common.UserInteractiveService;

namespace Configurator.ConfigStorage
{
    /// <summary>
    /// Логика взаимодействия для ServerOptions.xaml
    /// </summary>
    public partial class ServerOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Gives both the list items (ListBoxItems whose Tag is a SecServer, as the casts below
        /// expect) and the current selection.
        /// </summary>
        private ISelectedServer _selectedServer;
        private CommonConfig _commonConfig;
        /// <summary>
        /// Credentials and ServerId of the server the configurator is connected to;
        /// RestartConfigurator compares changed server ids against this ServerId.
        /// </summary>
        private ConfiguratorServerInfo _configuratorServerInfo;
        /// <summary>
        /// Starts true so that the first Initialize call runs. It is volatile because the poll loop
        /// reads it while the UI thread writes it in StopServersUpdating and Initialize.
        /// </summary>
        private volatile bool _terminated = true;
        /// <summary>
        /// Becomes true once the storage server's item shows the crown icon. While it stays false,
        /// every poll cycle starts another SetCrown task.
        /// </summary>
        private bool _crownIsShowed;
        private AdvancedConfigProvider _connectedConfigProvider;
        /// <summary>
        /// Maps each server id to the last time that server connected to the config storage. It is
        /// replaced on every poll cycle.
        /// </summary>
        private Dictionary<Guid, DateTime> _serversConnectionsToStorageInfo;
        /// <summary>
        /// The storage's current UTC time from the same response, so SetServerState compares both
        /// times against one clock.
        /// </summary>
        private DateTime _storageTime;
        /// <summary>
        /// Servers whose minor version is below the configurator's. SetServerState adds and removes
        /// entries, and SetSelectedServerState reports them as NeedUpdate.
        /// </summary>
        private readonly List<Guid> _wrongVersionedServers = new List<Guid>();
        /// <summary>
        /// Last reported state of each server that answered with its own id. An entry is removed
        /// when its server stops answering.
        /// </summary>
        private readonly Dictionary<Guid,ServerStates> _connectedServers = new Dictionary<Guid, ServerStates>();
        private readonly ServersTabResources _serversTabResources = new ServersTabResources();
        private Thread _checkServersStatesThread;
        /// <summary>
        /// Id of the server that holds the config storage. It is read by SetStorageId and keeps its
        /// previous value if that read fails.
        /// </summary>
        private Guid _storageId;
        /// <summary>
        /// A server whose last storage connection differs from the storage time by this many
        /// minutes or more gets the red icon.
        /// </summary>
        private const int TimeoutServerIsLostMinutes = 2;
        /// <summary>
        /// The spinner flag and the id below are shared by all items, so a pending ShowLoading adds
        /// the spinner only for the server scheduled most recently and only until SetServerState
        /// clears the flag.
        /// </summary>
        private bool _shouldPaintLoading;
        private Guid _shouldPaintingServerId;
        private readonly SolidColorBrush _offBrush = new SolidColorBrush(Colors.Red);
        private readonly SolidColorBrush _onBrush = new SolidColorBrush(Colors.Green);
        private readonly SolidColorBrush _blockedBrush = new SolidColorBrush(Colors.Orange);
        /// <summary>
        /// Captured in Initialize and read both by the poll thread and on the UI thread.
        /// </summary>
        private ItemCollection _servers;

        /// <summary>
        /// Raised on the UI thread with true after a successful connection-info fetch, and with
        /// false when a poll cycle throws.
        /// </summary>
        public event Action<bool> MainServerIsEnabledChanged;

        public static readonly DependencyProperty ChangeSelectedServerIpCommandProperty =
            DependencyProperty.Register("ChangeSelectedServerIpCommand", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty ConfigureSelectedServerCommandProperty =
            DependencyProperty.Register("ConfigureSelectedServerCommand", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty TryFixSelectedServerCommandProperty =
            DependencyProperty.Register("TryFixSelectedServerCommand", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty ChangeSelectedServerPortCommandProperty =
            DependencyProperty.Register("ChangeSelectedServerPortCommand", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty UnbindSelectedServerCommandProperty =
            DependencyProperty.Register("UnbindSelectedServerCommand", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty MakeSelectedServerMainCommandProperty =
            DependencyProperty.Register("MakeSelectedServerMainCommand", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Default Disconnect; SetSelectedServerState overwrites it on every refresh of the
        /// selected server.
        /// </summary>
        public static readonly DependencyProperty SelectedServerStorageStatusProperty =
            DependencyProperty.Register("SelectedServerStorageStatus", typeof(ServerStorageStatus), typeof(ServerOptions), new PropertyMetadata(ServerStorageStatus.Disconnect));

        public static readonly DependencyProperty IsSingleServerInConfigProperty =
            DependencyProperty.Register("IsSingleServerInConfig", typeof(bool), typeof(ServerOptions), new PropertyMetadata(false));

        /// <summary>
        /// Default Disconnect. SetSelectedServerState only changes it for the four mapped server
        /// states, so any other state leaves the previous value in place.
        /// </summary>
        public static readonly DependencyProperty SelectedServerConnectedStatusProperty =
            DependencyProperty.Register("SelectedServerConnectedStatus", typeof(ServerOnOffStatus), typeof(ServerOptions), new PropertyMetadata(ServerOnOffStatus.Disconnect));

        public static readonly DependencyProperty UpdateLicenseCommandProperty =
            DependencyProperty.Register("UpdateLicenseCommandProperty", typeof(ICommand), typeof(ServerOptions), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty IsDemoVersionProperty =
            DependencyProperty.Register("IsDemoVersionProperty", typeof(bool), typeof(ServerOptions), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelfDiagnosticsHasIssuesProperty =
            DependencyProperty.Register("IsSelfDiagnosticsHasIssues", typeof(bool), typeof(ServerOptions), new PropertyMetadata(false));

        public ICommand ChangeSelectedServerIpCommand
        {
            get => (ICommand)GetValue(ChangeSelectedServerIpCommandProperty);
            set => SetValue(ChangeSelectedServerIpCommandProperty, value);
        }

        public ICommand ConfigureSelectedServerCommand
        {
            get => (ICommand)GetValue(ConfigureSelectedServerCommandProperty);
            set => SetValue(ConfigureSelectedServerCommandProperty, value);
        }

        public ICommand TryFixSelectedServerCommand
        {
            get => (ICommand)GetValue(TryFixSelectedServerCommandProperty);
            set => SetValue(TryFixSelectedServerCommandProperty, value);
        }

        public ICommand ChangeSelectedServerPortCommand
        {
            get => (ICommand)GetValue(ChangeSelectedServerPortCommandProperty);
            set => SetValue(ChangeSelectedServerPortCommandProperty, value);
        }

        public ICommand UnbindSelectedServerCommand
        {
            get => (ICommand)GetValue(UnbindSelectedServerCommandProperty);
            set => SetValue(UnbindSelectedServerCommandProperty, value);
        }
        public ICommand MakeSelectedServerMainCommand
        {
            get => (ICommand)GetValue(MakeSelectedServerMainCommandProperty);
            set => SetValue(MakeSelectedServerMainCommandProperty, value);
        }

        public ServerStorageStatus SelectedServerStorageStatus
        {
            get => (ServerStorageStatus)GetValue(SelectedServerStorageStatusProperty);
            set => SetValue(SelectedServerStorageStatusProperty, value);
        }

        public bool IsSingleServerInConfig
        {
            get => (bool)GetValue(IsSingleServerInConfigProperty);
            set => SetValue(IsSingleServerInConfigProperty, value);
        }

        public ServerOnOffStatus SelectedServerConnectedStatus
        {
            get => (ServerOnOffStatus) GetValue(SelectedServerConnectedStatusProperty);
            set => SetValue(SelectedServerConnectedStatusProperty, value);
        }

        /// <summary>
        /// A plain property assigned once in the constructor, so it needs no change notification.
        /// </summary>
        public ICommand UpdateServersCommand { get; private set; }
        public ICommand UpdateLicenseCommand
        {
            get => (ICommand)GetValue(UpdateLicenseCommandProperty);
            set => SetValue(UpdateLicenseCommandProperty, value);
        }

        public ICommand OpenSelfDiagnosticsWindowCommand { get; private set; }
        
        public bool IsDemoVersion
        {
            get => (bool)GetValue(IsDemoVersionProperty);
            set => SetValue(IsDemoVersionProperty, value);
        }

        private bool _isUpdateServersEnabled;

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsUpdateServersEnabled
        {
            get => _isUpdateServersEnabled;
            private set
            {
                if (value != _isUpdateServersEnabled)
                {
                    _isUpdateServersEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public ServerOptions()
        {
            // InitializeComponent runs first so the XAML elements exist before the commands and
            // DataContext are set.
            InitializeComponent();
            UnbindSelectedServerCommand = new RelayCommand(UnbindSelectedServer);
            MakeSelectedServerMainCommand = new RelayCommand(MakeSelectedServerMain);
            ChangeSelectedServerIpCommand = new RelayCommand(ChangeSelectedServerIp);
            ChangeSelectedServerPortCommand = new RelayCommand(ChangeSelectedServerPort);
            TryFixSelectedServerCommand = new RelayCommand(TryFixSelectedServer);
            UpdateLicenseCommand = new RelayCommand(UpdateLicense);
            ConfigureSelectedServerCommand = new RelayCommand(ConfigureServer);
            // Computed once from the license parameters of the first server in the main
            // configurator's common config. The null-conditional chain passes null when there is
            // no main window, no config or no servers.
            IsDemoVersion = LicenseCheckHelper.DetermineProductEdition(ConfiguratorMain.GetConfiguratorMain?.CommonConfig?.Servers.FirstOrDefault()?.LicParams) == ProductEditions.Demo;
            UpdateServersCommand = new RelayCommand(UpdateServers);
            OpenSelfDiagnosticsWindowCommand = new RelayCommand(OnOpenSelfDiagnosticsWindowCommand);
            
            IsUpdateServersEnabled = true;
            // Binding to itself lets the XAML reach the dependency properties and commands
            // declared here.
            DataContext = this;
            // The Unloaded handler removes the revision-change subscription that
            // OnStorageServerReverting adds.
            Unloaded += OnUnloaded;
        }

        public void StopServersUpdating()
        {
            // The loop checks this flag at the top of each cycle. The thread is then joined for up
            // to 1000 ms and aborted.
            _terminated = true;
            _checkServersStatesThread?.Join(1000);
            _checkServersStatesThread?.Abort();
        }

        public void Initialize(ISelectedServer selectedServer, CommonConfig commonConfig, ConfiguratorServerInfo configuratorServerInfo)
        {
            // Does nothing while polling is running, so StopServersUpdating must come first before
            // re-initializing with new data.
            if (!_terminated) return;
            _selectedServer = selectedServer;
            _commonConfig = commonConfig;
            _configuratorServerInfo = configuratorServerInfo;
            var initConfigProviderUrl = _configuratorServerInfo.credentials.GetServerUrl();
            var servers = commonConfig.Servers;

            // The provider must exist before SetStorageId and the poll loop, because both call it.
            _connectedConfigProvider = new AdvancedConfigProvider(initConfigProviderUrl, 
                _configuratorServerInfo.credentials.GetAuthInfo(),
                60000);
            // If the connected server is missing from the supplied config, the config is out of
            // sync. The panel shows an error and returns to the connect view without starting
            // polling.
            var selectedServer1 = servers.FirstOrDefault(a => a.Id == _configuratorServerInfo.ServerId);
            if (selectedServer1 == null)
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ConfigurationSyncronizationError);
                ConfiguratorMain.GetConfiguratorMain.ShowConnectToServerView(_configuratorServerInfo.credentials);
                return;
            }

            var serverUrl = selectedServer1.GetServerUrl();
            var str = initConfigProviderUrl;
            
            // A config entry with no URL takes its Ip from the host of the connection URL, so
            // later URL building for that server has an address.
            if (string.IsNullOrEmpty(serverUrl) && !string.IsNullOrEmpty(str))
            {
                selectedServer1.Ip = UrlHelper.GetHostFromUrl(str);
            }

            // Blocks in a progress dialog before polling starts, so the crown and the Main status
            // have the storage id from the first cycle.
            SetStorageId();
            // Drops wrong-version marks left from an earlier session.
            _wrongVersionedServers.Clear();
            // The flag is cleared before the thread starts; otherwise the loop would exit
            // immediately.
            _terminated = false;
            _servers = _selectedServer.GetServers;
            _checkServersStatesThread = ThreadUtils.CreateThread(CheckServerStates, "Check servers states thread");
            _checkServersStatesThread.Start();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // RevisionIdChecker is static on ConfiguratorMain, so the handler must be detached or
            // the panel would stay subscribed after it unloads.
            if (ConfiguratorMain.RevisionIdChecker != null)
            {
                ConfiguratorMain.RevisionIdChecker.RevisionIdChanged -= ConfiguratorMainOnServerRevIdChanged;
            }
        }

        /// <summary>
        /// Fires after a storage revert. It disposes the checker and restarts, using the reverted
        /// server's id when one was recorded, otherwise the connected server's id, which decides
        /// the branch RestartConfigurator takes.
        /// </summary>
        private void ConfiguratorMainOnServerRevIdChanged(RevIdChangedEventArgs revIdChangedEventArgs)
        {
            var ir = ConfiguratorMain.RevisionIdChecker;
            ir?.Dispose();
            RestartConfigurator(_revertedServerId ?? _configuratorServerInfo.ServerId);
        }
        
        /// <summary>
        /// Opens a modal self-diagnostics window for the selected server. The handler gets both the
        /// selected server URL and the configurator's connection URL.
        /// </summary>
        private void OnOpenSelfDiagnosticsWindowCommand(object obj)
        {
            var control = new IssueMainControl();
            var selectedServer = _selectedServer.GetSelectedServer();
            if (selectedServer == null) return;
            var url = selectedServer.GetServerUrl();
            var issueHandler = new ConfiguratorSelfDiagnostics(DiagnosticsDependencyFactory.CreateConfiguratorDependenciesByUriInst(
                new DiagnosticsCommandDependency(url, _configuratorServerInfo.credentials.GetServerUrl())));
            // The view model is disposed when the using block ends, after the modal window closes;
            // the handler is disposed after that.
            issueHandler.Initialize();
            using (var viewModel = new IssueMainControlViewModel(issueHandler, url, Strings.GUI.SelfDiagnostics.ConfiguratorWindowTitle, _configuratorServerInfo.credentials.GetServerUrl()))
            {
                control.DataContext = viewModel;

                var window = new McStyledWindow
                {
                    Title = Strings.GUI.SelfDiagnostics.ConfiguratorWindowTitle,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    SizeToContent = SizeToContent.Manual,
                    MinWidth = 700,
                    Width = 700,
                    Height = 450,
                    MinHeight = 450,
                    ResizeMode = ResizeMode.CanResize,
                    Content = control,
                    Owner = GUIcommon.FindActiveWindow()
                };
                window.ShowDialog();
            }

            issueHandler.Dispose();
        }

        /// <summary>
        /// The provider call runs inside a progress wait dialog. A ConfigProviderException is only
        /// logged, so _storageId keeps its previous value.
        /// </summary>
        private void SetStorageId()
        {
            new WaitDialog(this, Strings.Configurator.ConfiguratorMain.ConnectingToServer, host =>
                {
                    try
                    {
                        _storageId = _connectedConfigProvider.GetStorageId();
                    }
                    catch (ConfigProviderException e)
                    {
                        LogManager.LogException(e, "Ошибка при выставлении id хранилища.");
                    }

                    return null;
                }, false, WaitDialogStyle.Progress)
                .Run();
        }

        /// <summary>
        /// Checks that the server still exists in the storage's current config, then runs
        /// TryFixServer in a wait dialog with the storage URL. The empty follow-up action means no
        /// restart follows.
        /// </summary>
        private void TryFixSelectedServer(object sender)
        {
            var selectedServer = _selectedServer.GetSelectedServer();
            if (selectedServer == null) return;
            if (!IsServerExistInActualConfig(selectedServer.Id))
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                return;
            }
            // The storage URL is read here on the UI thread and passed in, so the fix and its
            // verification compare against the same value.
            var storageUrl = _connectedConfigProvider.GetStorageUrl(true);
            ConfiguratorStorageHelper.WaitDialogWithTryCatch(TryFixServer(selectedServer, storageUrl), () => {}, this);
        }

        /// <summary>
        /// Installs a license on the selected server using its Ip and Port with the configurator's
        /// credentials. Only a Succeeded result restarts the configurator.
        /// </summary>
        private void UpdateLicense(object sender)
        {
            var selectedServer = _selectedServer.GetSelectedServer();
            if (selectedServer == null) return;
            if (!IsServerExistInActualConfig(selectedServer.Id))
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                return;
            }

            var info = _configuratorServerInfo;
            if (info == null)
            {
                return;
            }

            var authInfo = info.credentials.GetAuthInfo();
            if (LicenseInstallerConstructor.CreateAndStart(selectedServer.Ip,
                selectedServer.Port, authInfo) == LicenseInstallationStatus.Succeeded)
            {
                RestartConfigurator(selectedServer.Id);
            }
        }

        /// <summary>
        /// Opens the settings window for the selected server after checking that the server is
        /// still in the storage's config and asking the user to confirm.
        /// </summary>
        private void ConfigureServer(object sender)
        {
            var selectedServer = _selectedServer.GetSelectedServer();
            if (selectedServer == null) return;
            var serverExistsInActualConfig = false;
            try
            {
                // The existence check calls the storage over the network, so it runs inside a wait
                // dialog; any exception from it is shown as the main server being unavailable.
                new WaitDialog(this, Strings.Configurator.ConfiguratorMain.ConnectingToServer, host => {
                    serverExistsInActualConfig = IsServerExistInActualConfig(selectedServer.Id);
                    return null;
                }, false, WaitDialogStyle.Progress)
                    .Run();
            }
            catch (Exception)
            {
                GUIcommon.ShowInfo(this, Strings.Configurator.ConfigStorage.ErrorMainIsUnavailable);
                return;
            }

            if (!serverExistsInActualConfig)
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                return;
            }
            if (!GUIcommon.ConfirmDlg(this, Strings.Configurator.ConfigStorage.ProbableSure))
                return;
            var confVw = this.FindAncestor<CommonConfigEditor>();
            // Hides the help panel of the enclosing editor, if there is one, before the modal
            // window opens.
            confVw?.ConfiguratorHelp.HideHelp();
            var owner = this.FindAncestor<Window>();
            var optionsWindow = new TabServers.ServerSettingsWindow {Owner = owner};
            optionsWindow.Title = owner != null ? owner.Title : string.Empty;
            var authInfo = _configuratorServerInfo.credentials.GetAuthInfo();
            // The credentials use the selected server's Ip and Port together with the user name,
            // password and user type the configurator logged in with.
            optionsWindow.Initialize(selectedServer.Id, selectedServer.IsReplicationServer, _commonConfig,
                new Credentials(
                    selectedServer.Ip,
                    selectedServer.Port,
                    authInfo.UserName,
                    authInfo.Password,
                    authInfo.UserType), ConfiguratorMain.DisabledFeaturesInfo);
            optionsWindow.ShowDialog();
        }

        /// <summary>
        /// One cycle checks the license limit, starts the crown task if needed, fetches connection
        /// info and starts one long-running task per list item, then awaits them all. An exception
        /// at any step is logged and raises MainServerIsEnabledChanged(false).
        /// </summary>
        private async void CheckServerStates()
        {
            while (!_terminated)
            {
                try
                {
                    // An exception here, for example when the config has no servers and First()
                    // throws, goes to the catch and still ends the cycle with the sleep.
                    CheckLicenceParametrs();
                    var tasksList = new List<Task>();
                    if (!_crownIsShowed)
                    {
                        var setCrowntask = new Task(SetCrown, TaskCreationOptions.LongRunning);
                        setCrowntask.Start();
                        tasksList.Add(setCrowntask);
                    }

                    // Connection info is read before the item tasks start, so every SetServerState
                    // in this cycle sees the same map and storage time.
                    var connInfo = _connectedConfigProvider.GetTimedServersConnectionsInfo();
                    _serversConnectionsToStorageInfo = connInfo.ServerToLastConfigStorageConnectionTimeMap;
                    _storageTime = connInfo.CurrentStorageTimeUtc;
                    GUIcommon.BeginInvokeIfRequired(()=> MainServerIsEnabledChanged?.Invoke(true));
                    foreach (var lbServer in _servers)
                    {
                        
                        // Each foreach iteration captures its own lbServer, so every task updates
                        // a different item.
                        var updateServerTask = new Task(() => UpdateServerState(lbServer), TaskCreationOptions.LongRunning);
                        updateServerTask.Start();
                        tasksList.Add(updateServerTask);
                    }

                    // WhenAll fails if any task faults, which sends the cycle into the catch
                    // block.
                    await Task.WhenAll(tasksList);

                    // The finally block still runs after continue, so every cycle, successful or
                    // not, waits 5000 ms before the next one.
                    continue;
                }
                catch (Exception ex)
                {
                    GUIcommon.BeginInvokeIfRequired(()=> MainServerIsEnabledChanged?.Invoke(false));
                    LogManager.LogException(ex, "Ошибка в потоке обновления информации о серверах");
                }
                finally
                {
                    Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Repeats a UI-thread scan of the items until one of them belongs to the storage server.
        /// That item gets the crown icon and the flag that ends both this loop and future SetCrown
        /// starts.
        /// </summary>
        private void SetCrown()
        {
            while (!_crownIsShowed)
            {
                GUIcommon.InvokeIfRequired(()=>
                {
                    foreach (var o in _servers)
                    {
                        var lbi = o as ListBoxItem;
                        if (lbi == null)
                        {
                            // The return leaves the whole scan at the first item that is not a
                            // ListBoxItem, and the outer loop then tries again.
                            return;
                        }

                        if (((SecServer) lbi.Tag).Id == _storageId)
                        {
                            (lbi.Content as Grid)?.Children.Add(_serversTabResources.CrownIcon());
                            _crownIsShowed = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Fetches the full config from the storage on every call, so it reflects changes made
        /// since Initialize.
        /// </summary>
        private bool IsServerExistInActualConfig(Guid serverId)
        {
            return _connectedConfigProvider.GetFullConfig().Servers.FirstOrDefault(s => s.Id == serverId) != null;
        }

        /// <summary>
        /// Server adding stays enabled only while the server count is below the first server's
        /// MaxServers. For example, with a maximum of 4, a count of 3 allows adding and a count of
        /// 4 does not.
        /// </summary>
        private void CheckLicenceParametrs()
        {
            var cfg = _connectedConfigProvider.GetFullConfig();
            var maxServers = cfg.Servers.First().LicParams.MaxServers;
            var cfgCount = cfg.ServersCount;
            _selectedServer.SetAddingEnabled(cfgCount < maxServers);
        }

        /// <summary>
        /// Reads the SecServer from the item's Tag on the UI thread and schedules a spinner. It
        /// then queries the server and its self-diagnostics off the UI thread, records the state,
        /// and repaints the item on the UI thread.
        /// </summary>
        private async void UpdateServerState(object lbServer)
        {
            var lbi = lbServer as ListBoxItem;
            if (lbi == null) return;
            SecServer server = null;
            GUIcommon.InvokeIfRequired(()=> 
            {
                server = (SecServer) lbi.Tag;
                var sp = lbi.Content as Grid;

                _shouldPaintLoading = true;
                _shouldPaintingServerId = server.Id;
                // The timer stops itself on its first tick, so it fires once after 300 ms. Its
                // Elapsed handler runs off the UI thread, which is why ShowLoading dispatches
                // back.
                var timer = new System.Timers.Timer(300);
                timer.Elapsed += (sender, args) =>
                {
                    timer.Stop();
                    ShowLoading(sp, server);
                };
                timer.Start();
            });
            // A blocking network request; it runs here rather than inside the Invoke so the UI
            // does not freeze.
            var serverInfo = GetServerInfo(server);
            if (serverInfo != null)
            {
                // A null result means the server did not answer or answered with another id;
                // removing its entry makes SetSelectedServerState report Disconnect.
                if (_connectedServers.ContainsKey(server.Id))
                    _connectedServers[server.Id] = serverInfo.ServerState;
                else
                    _connectedServers.Add(server.Id, serverInfo.ServerState);
            }
            else if (_connectedServers.ContainsKey(server.Id))
                _connectedServers.Remove(server.Id);
            
            var serverHasIssue = false;
            var issues = await ConfiguratorSelfDiagnostics.GetIssuesForUrl(server.GetServerUrl());
            // A null issue list counts as no issues.
            if (issues != null)
            {
                serverHasIssue = issues.Any();
            }

            GUIcommon.InvokeIfRequired(()=>
            {
                var sp = lbi.Content as Grid;
                SetServerState(server, sp, lbi, serverInfo, serverHasIssue);
            });
        }

        /// <summary>
        /// A reply whose ServerId differs from the expected server is treated as no reply, as when
        /// another server answers at the same address.
        /// </summary>
        private ServerInfo GetServerInfo(SecServer server)
        {
            var servInfo = (ServerInfo) new ServerInfoRequest(server.GetServerUrl()).Process();
            return servInfo == null || server.Id != servInfo.ServerId ? null : servInfo;
        }   

        /// <summary>
        /// Adds the loading Viewbox only if the grid has none yet, the spinner flag is still set,
        /// and this server is the one most recently scheduled. The check runs inside the dispatched
        /// callback, so it sees the current children.
        /// </summary>
        private void ShowLoading(Grid sp, SecServer server)
        {
            var contains = false;
            GUIcommon.BeginInvokeIfRequired(() => {
                if (sp != null)
                {
                    foreach (var c in sp.Children)
                    {
                        if (c is Viewbox) contains = true;
                    }
                    if (!contains && _shouldPaintLoading &&_shouldPaintingServerId == server.Id)
                    {
                        sp.Children.Add(_serversTabResources.Loading());
                    }
                }
            });
        }

        // ReSharper disable once TooManyArguments
        private void SetServerState(SecServer server, Grid sp, ListBoxItem lbi, ServerInfo serverInfo, bool serverHasIssue)
        {
            // Compares only the Minor parts of the versions. For example, configurator 3.5 and
            // server 3.4 give 4 < 5, so the server is marked wrong-versioned; when it later
            // reports 3.5 or higher, the mark is removed.
            if (serverInfo != null)
            {
                var confVersion = new Version(ApplicationVersionInfo.GetInstance().GetFullVersion());
                var serverVersion = new Version(serverInfo.ServerVersion);
                var serverIsWrongVersion = serverVersion.Minor < confVersion.Minor;
                if (serverIsWrongVersion && !_wrongVersionedServers.Contains(server.Id))
                    _wrongVersionedServers.Add(server.Id);
                else if (_wrongVersionedServers.Contains(server.Id) && !serverIsWrongVersion)
                {
                    var index = _wrongVersionedServers.IndexOf(server.Id);
                    _wrongVersionedServers.RemoveAt(index);
                }
            }
            else if (_wrongVersionedServers.Contains(server.Id))
            {
                var index = _wrongVersionedServers.IndexOf(server.Id);
                _wrongVersionedServers.RemoveAt(index);
            }

            // Clearing the flag stops a 300 ms timer that has not yet fired from adding a spinner.
            _shouldPaintLoading = false;
            var visible = false;
            // The icon is green when the last storage connection lies within 2 minutes of the
            // storage time. For example, a connection at 10:00:30 with storage time 10:02:00
            // differs by 1.5 minutes and is visible; at 10:03:00 it differs by 2.5 minutes and is
            // not. A server missing from the map is never visible.
            if (_serversConnectionsToStorageInfo.ContainsKey(server.Id))
            {
                var delt = _serversConnectionsToStorageInfo[server.Id] - _storageTime;
                visible = Math.Abs(delt.TotalMinutes) < TimeoutServerIsLostMinutes;
            }

            // Text color is red when there is no reply, green when the state is Started, and
            // orange for any other reported state.
            if(serverInfo == null)
                lbi.Foreground = _offBrush;
            else
                lbi.Foreground = serverInfo.ServerState == ServerStates.Started ? _onBrush : _blockedBrush;
            foreach (var c in sp.Children)
            {
                if (c is Path && (c as Path).Name == "ServerIcon")
                {
                    // The order of these fills matters: yellow for issues overrides green, but red
                    // for not visible is applied last. Yellow therefore appears only on visible
                    // servers that have issues.
                    if (visible) (c as Path).Fill = _onBrush;
                    if (serverHasIssue) (c as Path).Fill = StyleDictionary.YellowBrush;
                    if(!visible) (c as Path).Fill = _offBrush;
                }
            }

            // Refreshes the bound status properties when the repainted server is the current
            // selection.
            var selectedserver = _selectedServer.GetSelectedServer();
            if (selectedserver != null && selectedserver.Id == server.Id)
            {
                SetSelectedServerState();
            }

            // The break is needed because removing from Children while the foreach continues would
            // throw; only the first Viewbox is removed.
            foreach (var c in sp.Children)
            {
                if (c is Viewbox)
                {
                    sp.Children.Remove(c as Viewbox);
                    break;
                }
            }
        }

        /// <summary>
        /// Maps the polled state of the selected server onto the bound properties. It is public so
        /// it can also run when the selection changes. It returns with no change when nothing is
        /// selected.
        /// </summary>
        public void SetSelectedServerState()
        {
            var selectedServer = _selectedServer.GetSelectedServer();
            if (selectedServer == null) return;
            if (!_connectedServers.ContainsKey(selectedServer.Id))
                SelectedServerConnectedStatus = ServerOnOffStatus.Disconnect;
            else
            {
                switch (_connectedServers[selectedServer.Id])
                {
                    case ServerStates.Started:
                        SelectedServerConnectedStatus = ServerOnOffStatus.Connect;
                        break;
                    case ServerStates.LicenseError:
                        SelectedServerConnectedStatus = ServerOnOffStatus.LicenceError;
                        break;
                    case ServerStates.ArchiveFilesCorrupted:
                        SelectedServerConnectedStatus = ServerOnOffStatus.ArchiveFilesCorrupted;
                        break;
                    case ServerStates.ConfigError:
                        SelectedServerConnectedStatus = ServerOnOffStatus.IncorrectConfig;
                        break;
                    default:
                        break;
                }
            }

            var totalServers = _servers.Count;
            // True only when the list holds exactly one item.
            IsSingleServerInConfig = totalServers == 1;

            // Storage status is chosen by priority: Main, then NeedUpdate, then a storage
            // connection time checked against the local UTC clock within one minute. For example,
            // a connection 40 s ago gives Connect and one 90 s ago gives Disconnect. A server with
            // no recorded time gives Disconnect.
            if (_storageId == selectedServer.Id) SelectedServerStorageStatus = ServerStorageStatus.Main;
            else if (_wrongVersionedServers.Contains(selectedServer.Id))
                SelectedServerStorageStatus = ServerStorageStatus.NeedUpdate;
            else if (_serversConnectionsToStorageInfo != null &&
                _serversConnectionsToStorageInfo.ContainsKey(selectedServer.Id))
            {
                var delt = (_serversConnectionsToStorageInfo[selectedServer.Id] - DateTime.UtcNow).TotalMinutes;
                var isConnected = Math.Abs(delt) < 1;
                SelectedServerStorageStatus = isConnected
                    ? ServerStorageStatus.Connect
                    : ServerStorageStatus.Disconnect;
            }
            else
            {
                SelectedServerStorageStatus = ServerStorageStatus.Disconnect;
            }
        }

        /// <summary>
        /// Builds the wait-dialog action that connects straight to the selected server and points
        /// it at storageUrl. The action then reads back the server's storage id and URL; if either
        /// differs from the expected value it throws FailFixServerAddress, otherwise it shows the
        /// success message on the UI thread.
        /// </summary>
        private WaitDialogAction TryFixServer(SecServer server, string storageUrl)
        {
            return host =>
            {
                var serverUrl = server.GetServerUrl();
                var selectedServerProvider = new AdvancedConfigProvider(serverUrl,
                    _configuratorServerInfo.credentials.GetAuthInfo(),
                    60000);
                selectedServerProvider.TryFixServer(server.Id, storageUrl, _commonConfig, new WaitDialogWithoutAction(), false);
                if (!selectedServerProvider.GetStorageId().Equals(_storageId))
                {
                    throw new GardalorException(Strings.Configurator.ConfigStorage.FailFixServerAddress);
                }
                if (!selectedServerProvider.GetStorageUrl(true).Equals(storageUrl))
                {
                    throw new GardalorException(Strings.Configurator.ConfigStorage.FailFixServerAddress);
                }

                GUIcommon.InvokeIfRequired(() => GUIcommon.ShowInfo(this, Strings.Configurator.ConfigStorage.SuccessChangeAddress));
                return null;
            };
        }

        /// <summary>
        /// The change-IP window does the work itself; only a DialogResult of true leads to a
        /// restart.
        /// </summary>
        private void ChangeSelectedServerIp(object sender)
        {
            var selectedServer = _selectedServer.GetSelectedServer();
            if (selectedServer == null) return;
            var window = new ChangeServerIpWindow(_connectedConfigProvider, selectedServer.Id, _commonConfig, selectedServer.Ip, selectedServer.GetServerUrl(), _configuratorServerInfo.credentials.GetAuthInfo())
            {
                Owner = GUIcommon.FindActiveWindow()
            };
            window.ShowDialog();
            if (window.DialogResult == true)
                RestartConfigurator(selectedServer.Id);
        }

        /// <summary>
        /// Asks for a new port for the selected server and saves it through the storage, then
        /// restarts. A server seen as disconnected needs an extra confirmation first.
        /// </summary>
        private void ChangeSelectedServerPort(object sender)
        {
            var authServerInfo = _configuratorServerInfo.credentials;
            var server = _selectedServer.GetSelectedServer();
            if (server == null) return;
            if (!IsServerExistInActualConfig(server.Id))
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                return;
            }
            if (SelectedServerConnectedStatus == ServerOnOffStatus.Disconnect &&
                !GUIcommon.ConfirmDlg(this, Strings.Configurator.ConfigStorage.ChangesForOfflineServer))
                return;

            // The suggested port comes from the configurator's connection URL, not from the
            // selected server, with 8080 passed as the default argument.
            var port = UrlHelper.GetPortFromUrl(authServerInfo.GetServerUrl(), 8080);
            var dialog = new ChangeServerPortWindow {PortStr = port.ToString(), Owner = GUIcommon.FindActiveWindow()};
            var showDialog = dialog.ShowDialog();
            if (!showDialog.HasValue || !showDialog.Value)
                return;
            var str = dialog.PortStr;
            // An empty input returns silently with no message.
            if (string.IsNullOrEmpty(str)) return;
            ushort newPort;
            // Accepts 1 to 65535. For example, "70000" fails the ushort parse and "0" fails the
            // non-zero check; both show the EnterCorrectPort message.
            if (!ushort.TryParse(str, out newPort) || newPort == 0)
            {
                GUIcommon.ShowInfo(this, string.Format(Strings.Configurator.ConfigStorage.EnterCorrectPort, str));
                return;
            }

            ConfiguratorStorageHelper.WaitDialogWithTryCatch(host =>
            {
                // The save goes through the storage provider rather than the server, and
                // RestartConfigurator is passed as the follow-up action.
                _connectedConfigProvider.SaveServerPort(server.Id, newPort, _commonConfig, new WaitDialogWithoutAction());
                return null;
            }, () =>
            {
                RestartConfigurator(server.Id);
            }, this);
        }
        /// <summary>
        /// Runs only after the server is confirmed to exist in the storage's config and the user
        /// agrees to an operation that needs a restart.
        /// </summary>
        private void MakeSelectedServerMain(object sender)
        {
            var server = _selectedServer.GetSelectedServer();
            if (server == null) return;
            if (!IsServerExistInActualConfig(server.Id))
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                return;
            }
            if (!CanDoOperationNeededRestart())
                return;
            ConfiguratorStorageHelper.WaitDialogWithTryCatch(MakeServerMain(server), () =>
            {
                RestartConfigurator(server.Id);
            }, this);
        }

        private WaitDialogAction MakeServerMain(SecServer server)
        {
            return host =>
            {
                // The provider receives the local config plus user-interaction and
                // server-operation helpers for the switch.
                _connectedConfigProvider.MakeServerMain(server.Id, _commonConfig, new WaitDialogWithoutAction(), new UserInteractiveService(), new TabServers.ServerOperationsExecutor());
                return null;
            };
        }

        /// <summary>
        /// Uses the same existence check and confirmation as MakeSelectedServerMain, then runs
        /// UnbindServer and restarts.
        /// </summary>
        private void UnbindSelectedServer(object o)
        {
            var server = _selectedServer.GetSelectedServer();
            if (server == null) return;
            if (!IsServerExistInActualConfig(server.Id))
            {
                GUIcommon.ShowInfo(this, Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                return;
            }
            if (!CanDoOperationNeededRestart())
                return;
            ConfiguratorStorageHelper.WaitDialogWithTryCatch(UnbindServer(server), () =>
            {
                RestartConfigurator(server.Id);
            }, this);
        }

        /// <summary>
        /// When another server changed, the configurator restarts with the same credentials. When
        /// the changed server is the one it is connected to, it skips the close prompt and shows
        /// the connect view with no credentials.
        /// </summary>
        private void RestartConfigurator(Guid changedServerId)
        {
            if (changedServerId != _configuratorServerInfo.ServerId)
            {
                GUIcommon.ShowInfo(this, Strings.Configurator.ConfigStorage.SuccessConfWillBeRestart);
                ConfiguratorMain.GetConfiguratorMain.TryRestart(_configuratorServerInfo.credentials);
            }
            else
            {
                GUIcommon.ShowInfo(this, Strings.Configurator.ConfigStorage.SuccessConfWillBeRestart1);
                ConfiguratorMain.GetConfiguratorMain.SkipAskingBeforeClosing = true;
                ConfiguratorMain.GetConfiguratorMain.ShowConnectToServerView(null);
            }
        }

        /// <summary>
        /// The action first reconciles channel bindings, which may save the local config. It then
        /// counts bindings that still point at the server and asks for confirmation before
        /// detaching. A refusal at either step throws MeaninglessException, which stops the action.
        /// </summary>
        private WaitDialogAction UnbindServer(SecServer server)
        {
            return host =>
            {
                CheckChannelsBindingsAndSaveConfigIfNeed(server);
                // Counts entries in the local config's binding map whose ServerId is this server.
                // For example, 3 such bindings put 3 into the Attention message.
                var channelBindingsCount = _commonConfig.ChannelsBindings.Count(channelBindings => channelBindings.Value.ServerId == server.Id);
                if (channelBindingsCount > 0 && !GUIcommon.ConfirmDlg(this, 
                    String.Format(Strings.Configurator.ConfigStorage.Attention, channelBindingsCount)))
                {
                    throw new MeaninglessException();
                }
                _connectedConfigProvider.DetachServer(server.Id, new WaitDialogWithoutAction());
                
                return null;
            };
        }

        /// <summary>
        /// Runs only if the storage's bindings differ from the local ones. It records the current
        /// revision ids, checks that the unbinding server can be reached, and saves the local
        /// config. It then polls the unbinding server until it has taken the save.
        /// </summary>
        private void CheckChannelsBindingsAndSaveConfigIfNeed(SecServer unbindingServer)
        {
            var unbindingServerConfig = _connectedConfigProvider.GetFullConfig();
            if (!IsChannelBindingsDifferent(unbindingServerConfig, _commonConfig))
            {
                return;
            }
            if (!GUIcommon.ConfirmDlg(this, Strings.Configurator.ConfigStorage.ThereAreRedefinedChannelBindings))
            {
                throw new MeaninglessException();
            }

            // Both revision ids are captured before SaveConfig so that a change afterwards can be
            // detected on the unbinding server.
            var singleServerConfigId = _connectedConfigProvider.GetSingleServerCommonConfigInfo().RevId;
            var multiServerBackupConfigId = _connectedConfigProvider.GetStorageConfigInfo().RevId;

            AdvancedConfigProvider unbindingServerProvider = new AdvancedConfigProvider(unbindingServer.GetServerUrl(), _configuratorServerInfo.credentials.GetAuthInfo(),
                60000);
            // Попытка обратиться к серверу
            bool isUnbindingServerUnavalable = false;
            try
            {
                // Any exception from this probe marks the server as unreachable, and the user must
                // agree before the unbind continues.
                unbindingServerProvider.GetSingleServerCommonConfigInfo();
            }
            catch (Exception)
            {
                isUnbindingServerUnavalable = true;
            }

            if (isUnbindingServerUnavalable && !GUIcommon.ConfirmDlg(this, Strings.Configurator.ConfigStorage.UnbindingServerUnavailable))
            {
                throw new MeaninglessException();
            }

            _connectedConfigProvider.SaveConfig(_commonConfig);

            // With the server unreachable there is nothing to wait for, so the method returns
            // right after saving.
            if (isUnbindingServerUnavalable)
            {
                return;
            }

            // Микроцикл, который позволяет ожидать отвязываемому серверу синхронизации с хранилищем
            const int attempts = 5;
            // Polls up to 5 times, 1 s apart, and returns once both of the server's revision ids
            // differ from the recorded ones. If the ids never change, the loop ends after about 5
            // s and the unbind still proceeds.
            for (int i = 0; i < attempts; i++)
            {
                try
                {
                    var unbindingServerConfigId = unbindingServerProvider.GetSingleServerCommonConfigInfo().RevId;
                    var unbindingServerBackupConfigId = unbindingServerProvider.GetStorageConfigInfo().RevId;
                    if (unbindingServerConfigId != singleServerConfigId &&
                        unbindingServerBackupConfigId != multiServerBackupConfigId)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    if (!GUIcommon.ConfirmDlg(this, Strings.Configurator.ConfigStorage.UnbindingServerUnavailable))
                    {
                        throw new MeaninglessException();
                    }
                    // Этот блок отличается тем, что в случае того, что пользователь нажмет OK, то конфигуратор продолжит свою отвязку
                    return;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Reports a difference only for keys present in both binding maps whose ServerId differs.
        /// For example, key A bound to S1 in the old map and to S2 in the new one gives true. A key
        /// found in only one map yields a default pair whose Value is null, so it is ignored.
        /// </summary>
        private bool IsChannelBindingsDifferent(CommonConfig oldConfig, CommonConfig newConfig)
        {
            var isDiff = false;
            foreach (var oldBind in oldConfig.ChannelsBindings)
            {
                var newBind = newConfig.ChannelsBindings.FirstOrDefault(v => v.Key == oldBind.Key);
                if (newBind.Value != null && oldBind.Value.ServerId != newBind.Value.ServerId)
                {
                    isDiff = true;
                }
            }

            foreach (var newBind in newConfig.ChannelsBindings)
            {
                var oldBind = oldConfig.ChannelsBindings.FirstOrDefault(v => v.Key == newBind.Key);
                if (oldBind.Value != null && newBind.Value.ServerId != oldBind.Value.ServerId)
                {
                    isDiff = true;
                }
            }

            return isDiff;
        }

        private bool CanDoOperationNeededRestart()
        {
            // Only a confirmation dialog; it returns false when the user declines.
            return GUIcommon.ConfirmDlg(this, Strings.Configurator.ConfigStorage.Sure);
        }

        /// <summary>
        /// Opens the modal server-update window for every server in the config, logged in with the
        /// configurator's credentials. The storage id lets the view model handle the storage
        /// server, and its revert event is routed to OnStorageServerReverting.
        /// </summary>
        private void UpdateServers(object obj)
        {
            using (var model = ServersUpdateModel.CreateAndRun(_commonConfig.Servers,
                _configuratorServerInfo.credentials.GetAuthInfo()))
            {
                var control = new ServersUpdateControl();
                using (var viewModel = ServerUpdateControlViewModel.CreateAndRun(model, control, _storageId))
                {
                    viewModel.StorageServerReverting += OnStorageServerReverting;
                    control.DataContext = viewModel;
                    
                    var window = new McStyledWindow
                    {
                        Title = Strings.Configurator.ServerUpdate.ServerUpdateTitle,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        ResizeMode = ResizeMode.NoResize,
                        Content = control,
                        Owner = GUIcommon.FindActiveWindow()
                    };
                    // The view model handles the window's Closing event. Both the view model and
                    // the model are disposed only after the modal window closes.
                    window.Closing += viewModel.OnClosing;
                    window.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Set when an update reverts the storage server. ConfiguratorMainOnServerRevIdChanged
        /// prefers it when choosing the restart branch.
        /// </summary>
        private Guid? _revertedServerId;

        /// <summary>
        /// Replaces the shared revision checker with one that watches the reverted server. It uses
        /// the config's super-user credentials, the current RevId and the server's init time. A
        /// later revision change then triggers a restart through
        /// ConfiguratorMainOnServerRevIdChanged.
        /// </summary>
        private void OnStorageServerReverting(ServerInfo serverInfo)
        {
            if (serverInfo == null) return;
            _revertedServerId = serverInfo.ServerId;
            var srtc = ConfiguratorMain.RevisionIdChecker;
            srtc?.Dispose();
            var url = _commonConfig.GetServer(serverInfo.ServerId).GetServerUrl();
            var authInfo = AuthInfo.CreateFromStrings(_commonConfig.SuperUser, _commonConfig.SuperPass);
            ConfiguratorMain.RevisionIdChecker = new ServerRevIdChecker(url, authInfo, _commonConfig.RevId,
                    serverInfo.ServerInitTime);
            ConfiguratorMain.RevisionIdChecker.RevisionIdChanged += ConfiguratorMainOnServerRevIdChanged;
            ConfiguratorMain.RevisionIdChecker.StartCheck();
        }

        /// <summary>
        /// Notifies bindings about plain CLR properties such as IsUpdateServersEnabled; the
        /// dependency properties notify through WPF.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
