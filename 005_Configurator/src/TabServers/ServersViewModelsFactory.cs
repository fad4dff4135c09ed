/*
 * Creates the servers tab's models and view models from one set of dependencies captured at
 * construction. Each Create method returns a new instance, passing the subset of dependencies that
 * type's constructor takes. Several methods pass the factory itself, so MainServerVm,
 * SelectedServerInfoVm, SelectedMultiServerInfoVm and ServerInfoViewModel can create further view
 * models through it.
 */
namespace Configurator.TabServers
{
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.Config;
    using Gardalor.GUI.Authentication;
    using Configurator.Common;
    using Configurator.ConnectToServer;
    using Configurator.TabServers.ListServers;
    using Configurator.TabServers.MultiServerInfo;
    using Configurator.TabServers.Monitoring;
    using Configurator.TabServers.OneServerInfo;
    using GUISDK.GuiEngine;
    using System;

    internal class ServersViewModelsFactory : IServersViewModelsFactory
    {
        /// <summary>
        /// Every argument is stored without checks; a null dependency shows up only when a Create
        /// method uses it, such as currentUser in CreateSelectedServerInfoVm.
        /// </summary>
        public ServersViewModelsFactory(
            CommonConfig commonConfig,
            IChannelServerProvider channelServerProvider,
            IWindowPresenter windowPresenter,
            bool isFakeConnect,
            IDisabledFeaturesInfo disabledFeaturesInfo,
            IUserInteractiveService userInteractiveService,
            ConfiguratorServerInfo configuratorServerInfo,
            IConfiguratorSwitch configuratorSwitch,
            AuthHistoryController authHistoryController,
            IAuthenticationService authenticationService,
            Guid storageId,
            IAdvancedConfigProvider advancedConfigProvider,
            IWaitDialog waitDialog,
            User currentUser)
        {
            _currentUser = currentUser;
            _commonConfig = commonConfig;
            _channelServerProvider = channelServerProvider;
            _windowPresenter = windowPresenter;
            _isFakeConnect = isFakeConnect;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _userInteractiveService = userInteractiveService;
            _configuratorServerInfo = configuratorServerInfo;
            _configuratorSwitch = configuratorSwitch;
            _authHistoryController = authHistoryController;
            _authenticationService = authenticationService;
            _storageId = storageId;
            _advancedConfigProvider = advancedConfigProvider;
            _waitDialog = waitDialog;
        }

        /// <summary>
        /// The factory hands itself to MainServerVm, which calls back into it for the list model
        /// and for the list, single-server and multi-server view models.
        /// </summary>
        public MainServerVm CreateMainServerVm()
        {
            return new MainServerVm(_commonConfig, _isFakeConnect, this);
        }

        public ServersListVm CreateServersListVm()
        {
            // The fake-connect flag goes to the list view model as well as to MainServerVm, and
            // each call gets its own ServerOperationsExecutor.
            return new ServersListVm(
                _commonConfig,
                _configuratorServerInfo,
                _userInteractiveService,
                _waitDialog,
                new ServerOperationsExecutor(),
                _advancedConfigProvider,
                _configuratorSwitch,
                _authHistoryController,
                _authenticationService,
                _windowPresenter,
                _isFakeConnect);
        }

        public SelectedServerInfoVm CreateSelectedServerInfoVm()
        {
            // Whether channels can be configured comes from the current user's group at the moment
            // the view model is created.
            return new SelectedServerInfoVm(
                _commonConfig,
                _channelServerProvider,
                _userInteractiveService,
                this,
                _currentUser.Group.CanConfigureChannels);
        }

        public SelectedMultiServerInfoVm CreateSelectedMultiServerInfoVm()
        {
            // Replication counts as enabled exactly when the disabled-features info does not
            // report archive replication as disabled.
            return new SelectedMultiServerInfoVm(
                _commonConfig,
                _channelServerProvider,
                _configuratorServerInfo,
                _storageId,
                !_disabledFeaturesInfo.IsArchiveReplicationDisabled(),
                this);
        }

        /// <summary>
        /// Each list model gets its own ServerConnector along with the shared provider, config and
        /// server info.
        /// </summary>
        public ServersListModel CreateServersListModel()
        {
            return new ServersListModel(
                new ServerConnector(),
                _advancedConfigProvider,
                _commonConfig,
                _configuratorServerInfo);
        }

        /// <summary>
        /// Builds the per-server info view model around the given list item and server info, with
        /// its own ServerOperationsExecutor and this factory for creating further view models.
        /// </summary>
        public ServerInfoViewModel CreateServerInfoViewModel(ServerItemVm serverItemVm, ServerInfo serverInfo)
        {
            var viewModel = new ServerInfoViewModel(
                serverInfo,
                serverItemVm,
                _userInteractiveService,
                _configuratorServerInfo,
                _commonConfig,
                _disabledFeaturesInfo,
                _waitDialog,
                _windowPresenter,
                new ServerOperationsExecutor(),
                _advancedConfigProvider,
                this);
            return viewModel;
        }

        /// <summary>
        /// When the list item has no SecServer, the null-conditional call passes a null URL to the
        /// hardware info provider.
        /// </summary>
        public ServerAddressAndPortEditorVm CreateServerAddressAndPortEditorVm(ServerItemVm serverItemVm, ServerInfo serverInfo)
        {
            // The hardware provider is built fresh from the current credentials on each call, so an editor
            // opened after a credentials change uses the new ones.
            var serverHardwareInfoProvider = new ServerHardwareInfoProvider(serverItemVm.SecServer?.GetServerUrl(), _configuratorServerInfo.Credentials.GetServerAuthInfo());
            var serverAddressAndPortEditorVm = new ServerAddressAndPortEditorVm(
                serverItemVm,
                _advancedConfigProvider,
                _commonConfig,
                _waitDialog,
                _userInteractiveService,
                _configuratorServerInfo,
                _configuratorSwitch,
                serverHardwareInfoProvider,
                serverInfo);

            return serverAddressAndPortEditorVm;
        }

        /// <summary>
        /// The license parameters, server info and SecServer come from the caller; everything else
        /// is the factory's shared dependencies.
        /// </summary>
        public LicParamsVm CreateLicParamsVm(LicParams licParams, ServerInfo serverInfo, SecServer secServer)
        {
            return new LicParamsVm(
                licParams,
                serverInfo,
                _userInteractiveService,
                secServer,
                _advancedConfigProvider,
                _waitDialog,
                _configuratorServerInfo,
                _commonConfig);
        }

        public MonitoringSettingsVm CreateMonitoringSettingsVm()
        {
            return new MonitoringSettingsVm(
                _commonConfig,
                _channelServerProvider,
                _userInteractiveService,
                _windowPresenter,
                _waitDialog);
        }

        public MultiServerCamerasBindingVm CreateMultiServerCamerasBindingVm()
        {
            return new MultiServerCamerasBindingVm(_channelServerProvider, _commonConfig, _windowPresenter, _userInteractiveService, _waitDialog);
        }

        /// <summary>
        /// All fields are set once in the constructor and shared by every object the factory
        /// creates, so they all work against the same config, provider and credentials.
        /// </summary>
        private readonly IChannelServerProvider _channelServerProvider;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IDisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IConfiguratorSwitch _configuratorSwitch;
        private readonly IAuthenticationService _authenticationService;
        private readonly IAdvancedConfigProvider _advancedConfigProvider;
        private readonly IWaitDialog _waitDialog;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly AuthHistoryController _authHistoryController;
        private readonly Guid _storageId;
        private readonly User _currentUser;
        private readonly CommonConfig _commonConfig;
        private readonly bool _isFakeConnect;
    }
}
