/*
 * Backs the detail panel for one server in the servers tab. It mirrors the selected ServerItemVm's
 * status, replication and fast-reservation flags into bindable properties and writes changes back
 * to its SecServer. It also exposes commands that repair, configure or diagnose that server, or
 * edit its replication schedule. Two validators are fed from the status setters and report through
 * ValidationStatusChanged into the two validation-result properties. Replication changes go
 * through the ServerInfoViewModelExtention rules unless the constructor is applying its initial
 * state, and each accepted change raises ServerBindingsChanged. Long-running work is bracketed by
 * the shared wait dialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.SelfDiagnostics.Handler;
using Configurator.Common;
using Configurator.SettingsValidator.TabServers;
using Configurator.TabServers.ListServers;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization.Strings;
using ServersTab = Localization.Strings.Configurator.ServersTab;

namespace Configurator.TabServers.OneServerInfo
{
	using ConfigStorage = Localization.Strings.Configurator.ConfigStorage;
	using ServerSettingsEditor = Localization.Strings.Configurator.ServerSettingsEditor;
    internal class ServerInfoViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Set to true only inside the constructor (the field is readonly), so the initial
        /// IsReplicationServer values bypass the permission checks in its setter; after
        /// construction it is always false.
        /// </summary>
        private readonly bool _applyChangeReplcationServerState;
        private readonly IAdvancedConfigProvider _configProvider;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly IDisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IWaitDialog _waitDialog;
        private readonly IWindowPresenter _windowPresenter;
        private readonly ServerStatusValidator _serverStatusValidator = new ServerStatusValidator();
        private readonly StorageStatusValidator _storageStatusValidator = new StorageStatusValidator();
        private readonly IServerOperationsExecutor _serverOperationsExecutor;
        public CommonConfig Config { get; }
        public ServerItemVm ServerItemVm { get; }

        public IUserInteractiveService UserInteractiveService { get; }

        public ServerStorageStatus ServerStorageStatus
        {
            get { return NotifyPropertyGet(() => ServerStorageStatus); }
            set
            {
                NotifyPropertySet(() => ServerStorageStatus, value);
                // The validator is refreshed with the whole ServerItemVm rather than the new
                // value, so it reads whatever status that item holds at this moment.
                _storageStatusValidator.UpdateValidationObject(ServerItemVm);
            }
        }

        public ValidationResult ServerStatusValidationResult
        {
            get { return NotifyPropertyGet(() => ServerStatusValidationResult); }
            set { NotifyPropertySet(() => ServerStatusValidationResult, value); }
        }

        public ValidationResult StorageStatusValidationResult
        {
            get { return NotifyPropertyGet(() => StorageStatusValidationResult); }
            set { NotifyPropertySet(() => StorageStatusValidationResult, value); }
        }

        public ServerOnOffStatus ServerOnOffStatus
        {
            get { return NotifyPropertyGet(() => ServerOnOffStatus); }
            set
            {
                NotifyPropertySet(() => ServerOnOffStatus, value);
                // Any result the validator raises flows through the handler subscribed in the
                // constructor into ServerStatusValidationResult.
                _serverStatusValidator.UpdateValidationObject(value);
            }
        }

        public ServerAddressAndPortEditorVm ServerAddressAndPortEditorVm
        {
            get { return NotifyPropertyGet(() => ServerAddressAndPortEditorVm); }
            set { NotifyPropertySet(() => ServerAddressAndPortEditorVm, value); }
        }

        public ConnectedServerInfoVm ConnectedServerInfoVm
        {
            get { return NotifyPropertyGet(() => ConnectedServerInfoVm); }
            private set { NotifyPropertySet(() => ConnectedServerInfoVm, value); }
        }

        /// <summary>
        /// Stores the dependencies, builds the child view models, wires the validators and
        /// commands, and only then derives the replication and fast-reservation flags. That last
        /// step runs only when the item has a SecServer; without one, those flags keep their
        /// default false values.
        /// </summary>
        public ServerInfoViewModel(ServerInfo serverInfo, ServerItemVm serverItemVm, IUserInteractiveService userInteractiveService, ConfiguratorServerInfo configuratorServerInfo, Gardalor.Config.CommonConfig config, IDisabledFeaturesInfo disabledFeaturesInfo, IWaitDialog waitDialog, IWindowPresenter windowPresenter, IServerOperationsExecutor serverOperationsExecutor, IAdvancedConfigProvider advancedConfigProvider, IServersViewModelsFactory serversViewModelsFactory)
        {
            ServerItemVm = serverItemVm;
            UserInteractiveService = userInteractiveService;
            _configProvider = advancedConfigProvider;
            _configuratorServerInfo = configuratorServerInfo;
            Config = config;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _waitDialog = waitDialog;
            _windowPresenter = windowPresenter;
            _serverOperationsExecutor = serverOperationsExecutor;

            ServerAddressAndPortEditorVm = serversViewModelsFactory.CreateServerAddressAndPortEditorVm(serverItemVm, serverInfo);
            // A null serverInfo, or one whose state is ServerStates.None, counts as not connected.
            IsConnected = serverInfo != null && serverInfo.ServerState != ServerStates.None;
            ConnectedServerInfoVm = new ConnectedServerInfoVm(serverInfo);
            
            // Subscribed before the two status assignments below so that results produced by those
            // first validator updates are not lost.
            _serverStatusValidator.ValidationStatusChanged += result => ServerStatusValidationResult = result;
            _storageStatusValidator.ValidationStatusChanged += result => StorageStatusValidationResult = result;
            ServerStorageStatus = serverItemVm.ServerStorageStatus;
            ServerOnOffStatus = serverItemVm.ServerOnOffStatus;
            OpenReplicationSettingsCommand = new RelayCommand(ChangeReplicationSettings);
            TryFixServerCommand = new RelayCommand(TryFixSelectedServerAsync);
            ConfigureServerCommand = new RelayCommand(ConfigureServer);
            SelfDiagnosticsCommand = new RelayCommand(OnSelfDiagnosticsCommand);

            var secServer = serverItemVm.SecServer;
            if (secServer == null)
                return;

            // The guard flag is raised so the stored value is copied as-is, even if the
            // replication rules would refuse it.
            _applyChangeReplcationServerState = true;
            IsReplicationServer = secServer.IsReplicationServer;
            _applyChangeReplcationServerState = false;

            UseFastReservation = secServer.UseFastReservation;
            // Example: with ServersCount 1, fast reservation and replication are both disabled and
            // IsReplicationServer is forced to false. With 3 servers and UseFastReservation true,
            // CanBeReplicationServer becomes false, so the two options exclude each other.
            CanUseFastReservation = Config.ServersCount > 1;
            if (Config.ServersCount <= 1)
            {
                CanBeReplicationServer = false;
                _applyChangeReplcationServerState = true;
                IsReplicationServer = false;
                _applyChangeReplcationServerState = false;
            }
            else
            {
                if (ServerItemVm.SecServer == null)
                {
                    CanBeReplicationServer = false;
                }
                else
                {
                    CanBeReplicationServer = !UseFastReservation;
                }
            }
        }

        public ICommand TryFixServerCommand { get; }
        public ICommand OpenReplicationSettingsCommand { get; }
        public ICommand ConfigureServerCommand { get; }
        public ICommand SelfDiagnosticsCommand { get; }

        /// <summary>
        /// Raised after every accepted IsReplicationServer change, including the ones made during
        /// construction, when no handler can be attached yet.
        /// </summary>
        public event Action ServerBindingsChanged;

        public bool IsReplicationServer
        {
            get { return NotifyPropertyGet(() => IsReplicationServer); }
            set
            {
                // Outside construction, setting true needs GetCanBeReplicationServer, which also
                // refuses when the flag is already true, and setting false needs
                // GetCanBeNonReplicationServer. A refused value returns without storing,
                // notifying, writing through or raising the event.
                if (!_applyChangeReplcationServerState)
                {
                    if (value == true)
                    {
                        if (!this.GetCanBeReplicationServer())
                            return;
                    }
                    else
                    {
                        if (!this.GetCanBeNonReplicationServer())
                            return;
                    }
                }

                NotifyPropertySet(()=>IsReplicationServer,value);
                // Writes through so the item's SecServer carries the accepted value.
                if (ServerItemVm.SecServer != null)
                    ServerItemVm.SecServer.IsReplicationServer = value;
                ServerBindingsChanged?.Invoke();
            }
        }

        public bool UseFastReservation
        {
            get { return NotifyPropertyGet(() => UseFastReservation); }
            set
            {
                // Unlike IsReplicationServer, no rules are checked here, and
                // CanBeReplicationServer is not recomputed when this value changes.
                NotifyPropertySet(() => UseFastReservation, value);
                if (ServerItemVm.SecServer != null)
                    ServerItemVm.SecServer.UseFastReservation = value;
            }
        }

        public bool CanBeReplicationServer
        {
            get { return NotifyPropertyGet(() => CanBeReplicationServer); }
            set { NotifyPropertySet(() => CanBeReplicationServer, value); }
        }

        public bool CanUseFastReservation
        {
            get { return NotifyPropertyGet(() => CanUseFastReservation); }
            set { NotifyPropertySet(() => CanUseFastReservation, value); }
        }

        public bool IsConnected
        {
            get { return NotifyPropertyGet(() => IsConnected); }
            set { NotifyPropertySet(() => IsConnected, value); }
        }

        /// <summary>
        /// Only drops the ServerBindingsChanged subscribers; the validator handlers and commands
        /// are left as they are.
        /// </summary>
        public void Dispose()
        {
            ServerBindingsChanged = null;
        }

        /// <summary>
        /// Uses the SecServer of the passed item, while the existence check inside
        /// ConfigureServerAsync looks at this view model's own ServerItemVm.
        /// </summary>
        public async Task OnEditingStartedAsync(ServerItemVm serverItemVm)
        {
            await ConfigureServerAsync(serverItemVm.SecServer);
        }

        #region Commands execution methods

        /// <summary>
        /// async void because it is the RelayCommand callback, and TryFixServer runs on a
        /// thread-pool thread while the wait dialog stays up. Its outcome, success or failure,
        /// arrives as an exception whose message is shown, while MeaninglessException is swallowed
        /// silently. The dialog is closed after either path.
        /// </summary>
        private async void TryFixSelectedServerAsync(object sender)
        {
            _waitDialog.Show();
            try
            {
                await Task.Run((Action) (TryFixServer));
            }
            catch (MeaninglessException)
            {
                //do nothing
            }
            catch (Exception ex)
            {
                UserInteractiveService.ShowInfo(ex.Message);
            }

            _waitDialog.Close();
        }

        /// <summary>
        /// Reads the storage URL and ID known to the current provider. It then opens a second
        /// provider against the selected server's own URL with the configurator's credentials and
        /// asks it to repair that server's storage binding. Afterwards it re-reads both values from
        /// that server. Any mismatch throws the failure message and a full match throws the success
        /// message, so the method never returns normally and the caller shows whichever text
        /// arrives.
        /// </summary>
        private void TryFixServer()
        {
            // Prepares three steps: two are started here, and the dialog is also handed to the
            // provider's TryFixServer call.
            _waitDialog.PrepareForLongOperations(3, string.Empty);
            _waitDialog.StartLongOperation(ServersTab.GetDataAboutMainServer);
            var server = ServerItemVm.SecServer;
            var storageAddress = _configProvider.GetStorageUrl(true);
            var storageId = _configProvider.GetStorageId();
            var configProvider = new AdvancedConfigProvider(server.GetServerUrl(), _configuratorServerInfo.Credentials.GetAuthInfo());
            _waitDialog.StartLongOperation(MultiServersOperationsStrings.SendStorageInfoToCurrentServer);
            configProvider.TryFixServer(server.Id,storageAddress, Config, _waitDialog);
            if (!configProvider.GetStorageId().Equals(storageId))
                throw new GardalorException(ConfigStorage.FailFixServerAddress);
            if (!configProvider.GetStorageUrl(true).Equals(storageAddress))
                throw new GardalorException(ConfigStorage.FailFixServerAddress);
            throw new GardalorException(ConfigStorage.SuccessChangeAddress);
        }

        private async void ConfigureServer(object sender)
        {
            var selectedServer = ServerItemVm.SecServer;
            await ConfigureServerAsync(selectedServer);
        }

        /// <summary>
        /// Stops silently when the server check fails, since that check has already informed the
        /// user, or when the user service declines to open settings without saving the whole
        /// configuration. Only after both pass is the executor asked to configure the server.
        /// </summary>
        private async Task ConfigureServerAsync(SecServer selectedServer)
        {
            var exist = await CheckServerExistInConfig();
            if (!exist)
                return;

            if (!UserInteractiveService.CanOpenServerSettingsWithoutSavingFullConfig())
                return;

            _serverOperationsExecutor.ConfigureServer(_configuratorServerInfo, selectedServer, Config, _disabledFeaturesInfo);
        }

        /// <summary>
        /// Returns false without any dialog when the item has no SecServer. Otherwise it queries
        /// the live state: NotExist and Unavailable each show a message and return false, and every
        /// other state returns true.
        /// </summary>
        private async Task<bool> CheckServerExistInConfig()
        {
            SecServer server = ServerItemVm.SecServer;
            if (server == null)
                return false;
            ServerState serverState;

            _waitDialog.ShowAndRun(1, ServersTab.CheckServerState);
            serverState = await ServersOperationHelper.GetActualServerStateAsync(server.Id, _configProvider, Config);
            _waitDialog.Close();

            switch (serverState)
            {
                case ServerState.NotExist:
                    UserInteractiveService.ShowInfo(Localization.Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
                    return false;
                case ServerState.Unavailable:
                    UserInteractiveService.ShowInfo(ServerSettingsEditor.ServerUnavailable);
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds diagnostics dependencies from the server URL and the credentials as a URI, runs a
        /// manual issue check under the wait dialog, then shows the results window. Both the
        /// diagnostics object and its dependencies are disposed once ShowOkCancel returns and the
        /// using blocks end.
        /// </summary>
        private async void OnSelfDiagnosticsCommand(object obj)
        {
            var server = ServerItemVm.SecServer;
            if (server == null)
                return;
            string serverUri = server.GetServerUrl();
            var creds = _configuratorServerInfo.Credentials.ToUri();
            var diagnosticsDependency = new DiagnosticsCommandDependency(serverUri, creds);

            using (var diagnosticsDependencies = DiagnosticsDependencyFactory.CreateConfiguratorDependenciesByUriInst(diagnosticsDependency))
            {
                using (ConfiguratorSelfDiagnostics diagnostics = new ConfiguratorSelfDiagnostics(diagnosticsDependencies))
                {
                    diagnostics.SetDefaultSettings();
                    var issueVm = new IssueMainControlViewModel(diagnostics, serverUri, Localization.Strings.GUI.SelfDiagnostics.ConfiguratorWindowTitle, _configuratorServerInfo.Credentials.ToUri());
                    _waitDialog.ShowAndRun(1, ServersTab.CheckServerState);
                    await issueVm.CheckIssuesManually();
                    _waitDialog.Close();
                    var options = new WindowPresenterOptions(false, WindowBottomButtons.Close, true);
                    _windowPresenter.ShowOkCancel(issueVm, options);
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the replication schedule editor for this server's Id over the shared Config, with
        /// no bottom buttons; nothing happens when the item has no SecServer.
        /// </summary>
        private void ChangeReplicationSettings(object obj)
        {
            var server = ServerItemVm.SecServer;
            if (server == null)
                return;
            ReplicationScheduleEditorVm vm = new ReplicationScheduleEditorVm(Config, server.Id);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.None, false);
            _windowPresenter.ShowOkCancel(vm, options);
        }

        #endregion
    }
}
