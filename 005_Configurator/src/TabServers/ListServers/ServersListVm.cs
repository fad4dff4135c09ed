/*
 * View model for the servers list. It builds one ServerItemVm per configured server, forwards
 * their name changes and context menu actions, and reports the selection to subscribers. Selecting
 * a server and turning IsAllServersActive on clear each other. Callers push storage, updating and
 * state changes in through the On methods, and a storage change also starts a background license
 * check that decides whether attaching another system is allowed. Detach and make-main run through
 * the shared restart helper; attaching first tries to fix the storage local address and then opens
 * the bind dialog through the operations executor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Configurator.Common;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.ListServers
{
    internal class ServersListVm : BaseViewModel
    {
        public event Action<ServerItemVm> SelectedServerChanged;
        public event Action<ServerItemVm> EditingStarted;
        public event Action ServerStateChanged;
        public event Action<string> NameChanged;

        private readonly CommonConfig _config;
        /// <summary>
        /// When true, OnStorageIdWasChanged skips the license check and leaves
        /// AttachSystemCommandIsEnabled unchanged.
        /// </summary>
        private readonly bool _isFakeConnect;

        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IWaitDialog _waitDialog;
        private readonly IServerOperationsExecutor _serverOperationsExecutor;
        private readonly IAdvancedConfigProvider _configProvider;
        private readonly IConfiguratorSwitch _configuratorSwitch;
        private readonly AuthHistoryController _authHistoryController;
        private readonly IAuthenticationService _authenticationService;
        private readonly IWindowPresenter _windowPresenter;

        public ObservableCollection<ServerItemVm> Servers
        {
            get { return NotifyPropertyGet(() => Servers); }
            private set { NotifyPropertySet(() => Servers, value); }
        }

        public ServerItemVm SelectedServer
        {
            get { return NotifyPropertyGet(() => SelectedServer); }
            set
            {
                // SelectedServerChanged fires only for a non-null selection, and only a non-null
                // value switches IsAllServersActive off. Setting null triggers neither, so
                // IsAllServersActive can clear the selection without the two setters calling each
                // other back.
                NotifyPropertySet(() => SelectedServer, value);

                if (SelectedServer != null)
                    SelectedServerChanged?.Invoke(SelectedServer);
                if (value != null)
                    IsAllServersActive = false;
            }
        }

        private void NotifyServerNameChanged(string value)
        {
            NameChanged?.Invoke(value);
        }

        public ServersListVm(CommonConfig config, ConfiguratorServerInfo configuratorServerInfo, IUserInteractiveService userInteractiveService,
                IWaitDialog waitDialog,
                IServerOperationsExecutor serverOperationsExecutor, IAdvancedConfigProvider configProvider, IConfiguratorSwitch configuratorSwitch, AuthHistoryController authHistoryController,
                IAuthenticationService authenticationService, IWindowPresenter windowPresenter, bool isFakeConnect)
        {
            _isFakeConnect = isFakeConnect;
            _config = config;
            _configuratorServerInfo = configuratorServerInfo;
            _userInteractiveService = userInteractiveService;
            _waitDialog = waitDialog;
            _serverOperationsExecutor = serverOperationsExecutor;
            _configProvider = configProvider;
            _configuratorSwitch = configuratorSwitch;
            _authHistoryController = authHistoryController;
            _authenticationService = authenticationService;
            _windowPresenter = windowPresenter;
            Servers = new ObservableCollection<ServerItemVm>();
            // Null until CheckLicenseParameters has run, so the attach state is undecided rather
            // than enabled or disabled.
            AttachSystemCommandIsEnabled = null;
            AttachSystemCommand = new RelayCommand(AttachSystem);
            ShowServersInfoCommand = new RelayCommand(ShowServersInfo);
            IsStorageNotAvailable = false;
            // Items follow the order of _config.Servers, and each item's name changes and context
            // menu actions are routed through this view model.
            foreach (SecServer server in _config.Servers)
            {
                ServerItemVm serverItemVm = new ServerItemVm(server);
                serverItemVm.NameChanged += NotifyServerNameChanged;
                serverItemVm.ContextMenuActionExecuted += OnContextMenuActionExecuted;
                Servers.Add(serverItemVm);
            }
        }

        public ICommand ShowServersInfoCommand
        {
            get { return NotifyPropertyGet(() => ShowServersInfoCommand); }
            private set { NotifyPropertySet(() => ShowServersInfoCommand, value); }
        }

        public ICommand AttachSystemCommand
        {
            get { return NotifyPropertyGet(() => AttachSystemCommand); }
            private set { NotifyPropertySet(() => AttachSystemCommand, value); }
        }

        public bool? AttachSystemCommandIsEnabled
        {
            get { return NotifyPropertyGet(() => AttachSystemCommandIsEnabled); }
            private set { NotifyPropertySet(() => AttachSystemCommandIsEnabled, value); }
        }

        public bool IsAllServersActive
        {
            get { return NotifyPropertyGet(() => IsAllServersActive); }
            set
            {
                NotifyPropertySet(() => IsAllServersActive, value);
                // Only turning the flag on does more than notify: it clears the selection and
                // reports a new ServerItemVm built without a server as the selection.
                if (value)
                {
                    SelectedServer = null;
                    ServerItemVm allServers = new ServerItemVm();
                    SelectedServerChanged?.Invoke(allServers);
                }
            }
        }

        public bool IsStorageNotAvailable
        {
            get { return NotifyPropertyGet(() => IsStorageNotAvailable); }
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (IsStorageNotAvailable == value)
                    return;
                NotifyPropertySet(() => IsStorageNotAvailable, value);
            }
        }

        public void OnStorageIdWasChanged(Guid storageId)
        {
            // Header rows are skipped before SecServer is read. Every other item stops showing as
            // updating, is marked initialized, and is flagged as main exactly when its server Id
            // equals storageId.
            foreach (ServerItemVm server in Servers)
            {
                if (server.IsHeader)
                    continue;

                bool isMain = server.SecServer.Id == storageId;
                server.IsUpdating = false;
                server.IsMainServer = isMain;
                server.IsInitialized = true;
            }

            // The license check runs on a thread-pool task, so its result reaches
            // AttachSystemCommandIsEnabled after this method has returned.
            if (!_isFakeConnect)
                Task.Run(() => CheckLicenseParameters());
        }

        public void CheckLicenseParameters()
        {
            // License limits come from the configured server whose Id matches the connected
            // server; if no such server is configured, attaching is disabled.
            SecServer storageServer = _config.Servers.FirstOrDefault(a => a.Id == _configuratorServerInfo.ServerId);
            if (storageServer == null)
            {
                AttachSystemCommandIsEnabled = false;
                return;
            }

            int licenseMaxServers = storageServer.LicParams.MaxServers;
            int count = _config.ServersCount;
            // Attaching stays enabled while the license has room: with MaxServers 3, two servers
            // give true and three give false.
            AttachSystemCommandIsEnabled = count < licenseMaxServers;
        }

        public void OnServerUpdatingStatusChanged(Guid serverId, bool isUpdating)
        {
            ServerItemVm serverItemVm =
                    Servers.FirstOrDefault(server => !server.IsHeader && server.SecServer.Id == serverId);
            if (serverItemVm != null)
            {
                serverItemVm.IsUpdating = isUpdating;
            }
        }

        public void OnFullServerStateChanged(Guid serverId, FullServerState fullServerState)
        {
            // Exceptions from the lookup, the state update or ServerStateChanged subscribers are
            // logged and not rethrown to the caller.
            try
            {
                ServerItemVm serverItemVm =
                        Servers.FirstOrDefault(server => !server.IsHeader && server.SecServer.Id == serverId);
                serverItemVm?.SetServerState(fullServerState);
                ServerStateChanged?.Invoke();
            }
            catch (Exception e)
            {
                Log.Exception(e, "error happens while trying update full server state");
            }
        }

        private async void OnContextMenuActionExecuted(ServerConfigureAction serverConfigureAction)
        {
            // Detach and MakeMainServer act on SelectedServer, not on the item that raised the
            // action, so that item must already be selected. Each runs through the restart helper
            // with the selected server's Id. EditAttachmentAddresses only raises EditingStarted
            // with the raising item, and other actions are ignored.
            switch (serverConfigureAction.ContextMenuAction)
            {
                case ContextMenuAction.Detach:
                    await ServersOperationHelper.DoActionAndRestartConfiguratorAfterSuccessAsync(DetachSelectedServer, SelectedServer.SecServer.Id,
                            _userInteractiveService, _waitDialog, _configuratorServerInfo, _configuratorSwitch);
                    break;
                case ContextMenuAction.MakeMainServer:
                    await ServersOperationHelper.DoActionAndRestartConfiguratorAfterSuccessAsync(MakeSelectedServerMain, SelectedServer.SecServer.Id, _userInteractiveService, _waitDialog, _configuratorServerInfo, _configuratorSwitch);
                    break;
                case ContextMenuAction.EditAttachmentAddresses:
                    EditingStarted?.Invoke(serverConfigureAction.ServerItemVm);
                    break;
            }
        }

        private async void AttachSystem(object o)
        {
            // Attaching needs a main server; without one the command does nothing.
            ServerItemVm mainServer = Servers.FirstOrDefault(server => server.IsMainServer);
            if (mainServer == null) return;

            // The wait dialog covers the address fix, which runs on a thread-pool task. If the fix
            // fails, the user is told to change the main server's address first, and the bind
            // dialog is not opened.
            _waitDialog.Show(true);
            bool ok = await TryFixStorageLocalAddressIfNeedAsync();
            _waitDialog.Close();
            if (!ok)
            {
                string error = string.Format(Strings.Configurator.ConfigStorage.ErrorNeedChangeIpFirst, mainServer.Name);
                _userInteractiveService.ShowInfo(error);
                return;
            }

            _serverOperationsExecutor.BindSystem(_configProvider, _configuratorServerInfo, _config,
                    _authHistoryController, _authenticationService, _userInteractiveService, _waitDialog, _configuratorSwitch);
        }

        private void DetachSelectedServer()
        {
            if (SelectedServer == null) return;

            _waitDialog.PrepareForLongOperations(3, MultiServersOperationsStrings.DetachingServer + SelectedServer.Name);
            _waitDialog.StartLongOperation(Strings.Configurator.ServersTab.CheckIntegrityBeforeDetach);
            // A separate provider connected to the detached server with the current credentials is
            // used to check channel bindings and save configuration if needed. DetachServer
            // removes the server only after that.
            SecServer attached = SelectedServer.SecServer;
            AdvancedConfigProvider attachedServerConfigProvider = new AdvancedConfigProvider(attached.GetServerUrl(),
                    _configuratorServerInfo.Credentials.ConvertToAuthInfo());

            ServersOperationHelper.CheckChannelsBindingsAndSaveConfigIfNeed(attached, _configProvider, _config,
                    _configuratorServerInfo, attachedServerConfigProvider, _userInteractiveService);

            ServersOperationHelper.CheckChannelBindings(_config, _userInteractiveService, attached);

            _configProvider.DetachServer(attached.Id, _waitDialog);
        }

        private void MakeSelectedServerMain()
        {
            if (SelectedServer == null)
                return;

            SecServer attached = SelectedServer.SecServer;
            // The actual state is awaited synchronously. A missing or unavailable server throws
            // with a localized message before the wait dialog is prepared.
            ServerState actualState = ServersOperationHelper.GetActualServerStateAsync(attached.Id, _configProvider, _config).Result;
            if (actualState == ServerState.NotExist)
                throw new Exception(Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
            if (actualState == ServerState.Unavailable)
                throw new Exception(Strings.Configurator.ServerSettingsEditor.ServerUnavailable);

            _waitDialog.PrepareForLongOperations(11, MultiServersOperationsStrings.RelocatingStorageServer(SelectedServer.Name));

            _configProvider.MakeServerMain(attached.Id, _config, _waitDialog, _userInteractiveService,
                    _serverOperationsExecutor);
        }

        private async Task<bool> TryFixStorageLocalAddressIfNeedAsync()
        {
            // Runs the provider's address fix on a thread-pool thread so the UI thread stays free
            // while the wait dialog is shown.
            return await Task.Run(() => _configProvider.TryFixStorageLocalAddressIfNeedAsync(_config));
        }

        private void ShowServersInfo(object obj)
        {
            // Opens a server states window for the whole configuration, with only an Ok button at
            // the bottom.
            var vm = new CheckServersStatesVm(Strings.Configurator.CheckServersStatesForm.WindowTitle, _config);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.Ok, false);
            _windowPresenter.ShowOkCancel(vm, options);
        }
    }
}
