/*
 * Builds the view models of the permissions tab from one set of services given once at
 * construction. Each Create method makes a new instance on every call, passing in the shared
 * config, disabled-feature info, window presenter and other services it needs, plus the per-call
 * arguments; nothing is cached.
 */
using System;
using Gardalor.Config;
using Gardalor.GUI.Mail;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabCameras;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabPermissions.Analytics;
using Configurator.TabPermissions.BotService;
using Configurator.TabPermissions.BotService.ResponseHandlers;
using Configurator.TabPermissions.Cameras;
using Configurator.TabPermissions.Masters;
using Configurator.TabPermissions.SystemTree;
using GUISDK.GuiEngine;

namespace Configurator.TabPermissions
{
    internal class PermissionsViewModelsFactory : IPermissionsViewModelsFactory
    {
        private readonly IAnalystMapProvider _analystMapProvider;
        private readonly IWindowPresenter _windowPresenter;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IBotServiceClient _botServiceClient;
        private readonly IBotUsersStorage _botUsersStorage;
        private readonly IWaitDialog _waitDialog;
        private readonly CommonConfig _commonConfig;

        public PermissionsViewModelsFactory(CommonConfig commonConfig, IAnalystMapProvider analystMapProvider,
            IWindowPresenter windowPresenter, DisabledFeaturesInfo disabledFeaturesInfo, IUserInteractiveService userInteractiveService,
            IBotServiceClient botServiceClient, IBotUsersStorage botUsersStorage, IWaitDialog waitDialog)
        {
            _commonConfig = commonConfig;
            _analystMapProvider = analystMapProvider;
            _windowPresenter = windowPresenter;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _userInteractiveService = userInteractiveService;
            _botServiceClient = botServiceClient;
            _botUsersStorage = botUsersStorage;
            _waitDialog = waitDialog;
        }

        /// <summary>
        /// Validators, the error handler and the proxy settings view model are made anew for each
        /// list, so no two lists share them.
        /// </summary>
        public BotUserListVm CreateBotUserListVm(BotServiceMonitoringVm botServiceMonitoringVm)
        {
            var validator = new EmailValidator();
            var pwdValidator = new PasswordValidator();
            // Email checks combine the format validator with the stored bot users.
            var emailsValidator = new BotUsersEmailsValidator(_botUsersStorage, validator);
            var errorHandler = new ErrorResponseHandler(_userInteractiveService);
            // Proxy settings are taken from the bot service section of the shared config.
            var proxySettings = new BotServiceProxySettingsVm(_commonConfig.BotServiceSettings.ProxySettings);

            return new BotUserListVm(_botServiceClient, _commonConfig, emailsValidator, botServiceMonitoringVm,
                proxySettings, _userInteractiveService, _botUsersStorage, _windowPresenter, _waitDialog, errorHandler);
        }

        public ReadOnlyCamerasTreeVm CreateReadOnlyCamerasTreeVm()
        {
            return new ReadOnlyCamerasTreeVm(_commonConfig, _disabledFeaturesInfo, _windowPresenter);
        }

        public ReadOnlySystemPermissionsTreeVm CreateReadOnlySystemPermissionsTreeVm()
        {
            return new ReadOnlySystemPermissionsTreeVm(_disabledFeaturesInfo, _commonConfig, _windowPresenter);
        }

        /// <summary>
        /// isReadOnly is passed through unchanged to the new stage.
        /// </summary>
        public AnalyticsStageVm CreateAnalyticsStageVm(bool isReadOnly)
        {
            return new AnalyticsStageVm(isReadOnly, _analystMapProvider);
        }

        /// <summary>
        /// selectedStage defaults to null; note that the constructor receives it before the analyst
        /// map provider and the title, in a different order than here.
        /// </summary>
        public GroupsEditorVm CreateGroupsEditorVm(UserGroup userGroup, bool saveRights, Guid fromGroup, string title, string selectedStage = null)
        {
            return new GroupsEditorVm(_commonConfig, _disabledFeaturesInfo, userGroup, saveRights, fromGroup, selectedStage,
                _analystMapProvider,
                title);
        }

        /// <summary>
        /// The editor gets Guid.Empty as its id and an empty title; the data for the channel is
        /// read and written through permissionsToOneChannelSettings, and applyChangesImmidiate is
        /// passed through.
        /// </summary>
        public GroupsPermissionsToOneChannelEditorVm CreateGroupsPermissionsToOneChannelEditorVm(bool applyChangesImmidiate,
            BasicCameraSettingsVm basicCameraSettingsVm, IPermissionsToOneChannelSettings permissionsToOneChannelSettings)
        {
            return new GroupsPermissionsToOneChannelEditorVm(Guid.Empty, _disabledFeaturesInfo,
                permissionsToOneChannelSettings, applyChangesImmidiate, string.Empty, basicCameraSettingsVm);
        }
    }
}
