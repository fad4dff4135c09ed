/*
 * Builds the view models for the configurator's editor tabs from one set of services given to the
 * constructor. The constructor keeps the services the Create methods need in readonly fields. It
 * also builds three sub-factories, for servers, permissions and cameras, which are exposed as
 * properties and passed on to some of the editors built here. Each Create call returns a new view
 * model; the finishLoading callback and per-call inputs such as deviceInfoProvider come from the
 * caller. The plans, channels and servers editors are created with no arguments and set up through
 * Initialize before they are returned.
 */
using System;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.DecodedVideo;
using Gardalor.GUI.Mail;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabApplying;
using Configurator.TabAutomation;
using Configurator.TabCameras;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabPermissions;
using Configurator.TabPermissions.BotService;
using Configurator.TabPermissions.BotService.ResponseHandlers;
using Configurator.TabPlans;
using Configurator.TabProfiles;
using Configurator.TabServers;
using GUISDK.GuiEngine;

namespace Configurator.MainMenu
{
    class ViewModelsFactory : IViewModelsFactory
    {
        /// <summary>
        /// Several arguments (allDevicesInfo, serverForChannelResolver, analystMapProvider,
        /// commonConfigReader, frameDecodingService, authHistoryController, authenticationService,
        /// storageId) are not stored in fields; they reach only the sub-factories built below.
        /// </summary>
        public ViewModelsFactory(
            CommonConfig commonConfig,
            IChannelsTestingStatusStorage channelsTestingStatusStorage,
            IAllDevicesInfo allDevicesInfo,
            IServerForChannelResolver serverForChannelResolver,
            IAnalystMapProvider analystMapProvider,
            ICommonConfigReader commonConfigReader,
            IPluginSettings pluginSettings,
            IChannelServerProvider channelServerProvider,
            IWindowPresenter windowPresenter,
            bool isFakeConnect,
            IRtChannelsProvider rtChannelsProvider,
            IFrameDecodingService frameDecodingService,
            DisabledFeaturesInfo disabledFeaturesInfo,
            IUserInteractiveService userInteractiveService,
            ConfiguratorServerInfo configuratorServerInfo,
            IChannelsConfigReader channelsConfigReader,
            IBotServiceClient botServiceClient,
            IBotUsersStorage botUsersStorage,
            IConfiguratorSwitch configuratorSwitch,
            AuthHistoryController authHistoryController,
            IAuthenticationService authenticationService,
            Guid storageId,
            IDecodedVideoProviderCreator decodedVideoProviderCreator,
            IPluginClientToolSet pluginClientToolSet,
            IActionSettingsControlFactory actionSettingsControlFactory,
            User currentUser,
            IAdvancedConfigProvider advancedConfigProvider,
            CommonConfigCopyHolder commonConfigCopyHolder,
            ApplicationInfoProvider applicationInfoProvider,
            IWaitDialog waitDialog)
        {
            _channelsTestingStatusStorage = channelsTestingStatusStorage;
            _channelServerProvider = channelServerProvider;
            _botServiceClient = botServiceClient;
            _botUsersStorage = botUsersStorage;
            _waitDialog = waitDialog;
            _rtChannelsProvider = rtChannelsProvider;
            _channelsConfigReader = channelsConfigReader;
            _decodedVideoProviderCreator = decodedVideoProviderCreator;

            // Every sub-factory and view model built by this class receives this same
            // commonConfig.
            _commonConfig = commonConfig;
            _pluginSettings = pluginSettings;
            _windowPresenter = windowPresenter;
            _pluginClientToolSet = pluginClientToolSet;
            _actionSettingsControlFactory = actionSettingsControlFactory;
            _isFakeConnect = isFakeConnect;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _userInteractiveService = userInteractiveService;
            _configuratorServerInfo = configuratorServerInfo;
            _configuratorSwitch = configuratorSwitch;
            _currentUser = currentUser;
            _advancedConfigProvider = advancedConfigProvider;
            _commonConfigCopyHolder = commonConfigCopyHolder;
            _applicationInfoProvider = applicationInfoProvider;

            // The three sub-factories do not depend on one another, and each gets only the
            // services its own tab uses; they are built once and kept for the life of this
            // factory.
            ServersViewModelsFactory = new ServersViewModelsFactory(
                commonConfig,
                channelServerProvider,
                windowPresenter,
                isFakeConnect,
                disabledFeaturesInfo,
                userInteractiveService,
                configuratorServerInfo,
                configuratorSwitch,
                authHistoryController,
                authenticationService,
                storageId,
                advancedConfigProvider,
                waitDialog,
                currentUser);
            PermissionsViewModelsFactory = new PermissionsViewModelsFactory(
                commonConfig,
                analystMapProvider,
                windowPresenter,
                disabledFeaturesInfo,
                userInteractiveService,
                botServiceClient,
                botUsersStorage,
                waitDialog);
            // The cameras sub-factory takes the largest share of the services, including every
            // argument that serves only the cameras tab.
            CamerasViewModelsFactory = new CamerasViewModelsFactory(
                commonConfig,
                channelsTestingStatusStorage,
                allDevicesInfo,
                serverForChannelResolver,
                analystMapProvider,
                commonConfigReader,
                pluginSettings,
                channelServerProvider,
                windowPresenter,
                isFakeConnect,
                rtChannelsProvider,
                frameDecodingService,
                disabledFeaturesInfo,
                userInteractiveService,
                configuratorServerInfo,
                channelsConfigReader);
        }

        /// <summary>
        /// Read-only properties, so the channels, permissions and servers editors built below get
        /// the same instances that were made in the constructor.
        /// </summary>
        public IServersViewModelsFactory ServersViewModelsFactory { get; }

        public IPermissionsViewModelsFactory PermissionsViewModelsFactory { get; }

        public ICamerasViewModelsFactory CamerasViewModelsFactory { get; }

        /// <summary>
        /// The applying view model works on _commonConfigCopyHolder rather than _commonConfig and
        /// receives the current user's group.
        /// </summary>
        public ApplyingConfigVm CreateApplyingConfigVm()
        {
            return new ApplyingConfigVm(
                _commonConfigCopyHolder,
                _currentUser.Group,
                _disabledFeaturesInfo,
                _configuratorServerInfo,
                _userInteractiveService,
                _configuratorSwitch,
                _applicationInfoProvider,
                _advancedConfigProvider,
                _isFakeConnect);
        }

        public AutomationVm CreateAutomationVm(Action finishLoading, IDeviceInfoProvider deviceInfoProvider)
        {
            // Read from the current user's group on each call and passed in as a plain flag.
            var canModifyCameras = _currentUser.Group.CanModifyCameras;
            return new AutomationVm(
                _commonConfig,
                _actionSettingsControlFactory,
                deviceInfoProvider,
                _windowPresenter,
                _pluginSettings,
                _userInteractiveService,
                _pluginClientToolSet,
                finishLoading,
                canModifyCameras);
        }

        public ProfileGridToursEditorVm CreateProfileGridToursEditorVm(Action finishLoading)
        {
            // Each profiles editor gets its own new ProfilesProvider over the shared config.
            var gridToursProvider = new ProfilesProvider(_commonConfig);
            return new ProfileGridToursEditorVm(gridToursProvider, finishLoading, _userInteractiveService);
        }

        public PlansEditorVm CreatePlansEditorVm(Action finishLoading)
        {
            // The plans editor is returned only after Initialize has given it its services and the
            // caller's finishLoading callback.
            var plansEditorVm = new PlansEditorVm();
            plansEditorVm.Initialize(
                _configuratorServerInfo, 
                _commonConfig, 
                _decodedVideoProviderCreator, 
                _channelsConfigReader, 
                _rtChannelsProvider,
                _pluginClientToolSet,
                finishLoading);
            return plansEditorVm;
        }

        public ChannelsConfigEditorVm CreateChannelsConfigEditorVm(IDeviceInfoProvider deviceInfoProvider, 
            CommonConfigEditorVm commonConfigEditorVm, Action finishLoading)
        {
            // The caller supplies the parent CommonConfigEditorVm, while the cameras sub-factory
            // comes from this factory.
            var channelConfigEditorVm = new ChannelsConfigEditorVm();
            channelConfigEditorVm.Initialize(
                deviceInfoProvider, 
                _disabledFeaturesInfo,
                _configuratorServerInfo, 
                _commonConfig, 
                commonConfigEditorVm,
                _channelsTestingStatusStorage, 
                _isFakeConnect,
                finishLoading, 
                _channelServerProvider, 
                CamerasViewModelsFactory);
            return channelConfigEditorVm;
        }

        public PermissionsEditorVm CreatePermissionsEditorVm(Action finishLoading)
        {
            // A new set of validators is made on each call; the same emailValidator instance
            // serves both BotServiceMonitoringVm and BotUsersEmailsValidator.
            var emailValidator = new EmailValidator();
            var passwordValidator = new PasswordValidator();
            var botUsersEmailsValidator = new BotUsersEmailsValidator(_botUsersStorage, emailValidator);

            // One ErrorResponseHandler instance is given to both the monitoring view model and the
            // permissions editor.
            var errorResponseHandler = new ErrorResponseHandler(_userInteractiveService);

            var botServiceMonitoringVm = new BotServiceMonitoringVm(
                _botServiceClient,
                _userInteractiveService,
                _commonConfig,
                emailValidator,
                botUsersEmailsValidator,
                passwordValidator,
                _botUsersStorage,
                _windowPresenter,
                _waitDialog,
                errorResponseHandler);

            // The monitoring view model built above becomes part of the permissions editor, along
            // with the permissions sub-factory.
            return new PermissionsEditorVm(
                _commonConfig, 
                _disabledFeaturesInfo,
                _userInteractiveService,
                _windowPresenter,
                botServiceMonitoringVm,
                finishLoading, 
                _waitDialog, 
                errorResponseHandler,
                PermissionsViewModelsFactory);
        }

        public ServersConfigEditorVm CreateServersConfigEditorVm(Action finishLoading)
        {
            // The servers editor gets only the servers sub-factory and the callback; its other
            // services come through that sub-factory.
            var serverConfigEditorVm = new ServersConfigEditorVm();
            serverConfigEditorVm.Initialize(ServersViewModelsFactory, finishLoading);
            return serverConfigEditorVm;
        }

        /// <summary>
        /// Constructor services kept for the Create methods; readonly, so each is assigned once and
        /// never replaced.
        /// </summary>
        private readonly CommonConfig _commonConfig;
        private readonly IChannelsTestingStatusStorage _channelsTestingStatusStorage;
        private readonly IChannelServerProvider _channelServerProvider;
        private readonly IBotServiceClient _botServiceClient;
        private readonly IBotUsersStorage _botUsersStorage;
        private readonly IWaitDialog _waitDialog;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IDecodedVideoProviderCreator _decodedVideoProviderCreator;
        private readonly IPluginSettings _pluginSettings;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IPluginClientToolSet _pluginClientToolSet;
        private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IConfiguratorSwitch _configuratorSwitch;
        private readonly IAdvancedConfigProvider _advancedConfigProvider;
        private readonly CommonConfigCopyHolder _commonConfigCopyHolder;
        private readonly ApplicationInfoProvider _applicationInfoProvider;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        /// <summary>
        /// Passed unchanged to the applying view model, the channels editor and the servers and
        /// cameras sub-factories.
        /// </summary>
        private readonly bool _isFakeConnect;
        private readonly User _currentUser;
    }
}
