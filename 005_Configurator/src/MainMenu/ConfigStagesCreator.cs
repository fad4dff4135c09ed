/*
 * Builds the view model for the selected configuration stage through the injected factory. It
 * forwards events from the created editors through its own events: loading finished, camera
 * changes and license-key installs. Only the automation view model is remembered, so its
 * MoveInCameraRequested handler can be detached at the next stage switch. It also works out, from
 * a user group's rights, which stage to open first and which stages to disable. Dispose drops the
 * subscribers of CameraChanged and LoadingFinished.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabAutomation;
using Configurator.TabServers;
using GUISDK.Helpers;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Создает вьюмодель текущего этапа конфигурации
    /// </summary>
    internal class ConfigStagesCreator : IDisposable
    {
        #region Fields

        private readonly IViewModelsFactory _viewModelsFactory;
        private readonly IDevWithAnalystInfoProvider _deviceInfoProvider;
        /// <summary>
        /// The most recently created automation view model, kept only so it can be unsubscribed on
        /// the next ChangeCurrentEditor call.
        /// </summary>
        private AutomationVm _automationVm;

        #endregion

        #region .ctor

        public ConfigStagesCreator(IDevWithAnalystInfoProvider deviceInfoProvider,
            IViewModelsFactory viewModelsFactory)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _viewModelsFactory = viewModelsFactory;
        }

        #endregion

        #region Events

        public event Action<Guid> CameraChanged;
        public event Action LoadingFinished;
        public event Action NewLicenseKeyWasInstalled;

        /// <inheritdoc />
        public void Dispose()
        {
            CameraChanged = null;
            LoadingFinished = null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Получает vm для отображения текущего этапа конфигурации
        /// </summary>
        public BaseViewModel ChangeCurrentEditor(ConfigStages currentStage, CommonConfigEditorVm commonConfigEditorVm)
        {
            // Detaches the previous automation view model before a new editor is built, so it can
            // no longer raise CameraChanged through this class.
            if (_automationVm != null)
            {
                _automationVm.MoveInCameraRequested -= NotifyMoveInCamera;
            }

            switch (currentStage)
            {
                case ConfigStages.ChannelsConfiguration:
                    // Each factory call receives RaiseLoadingFinished as its callback, so any
                    // editor's completion surfaces as this class's LoadingFinished.
                    return _viewModelsFactory.CreateChannelsConfigEditorVm(
                        _deviceInfoProvider,
                        commonConfigEditorVm,
                        RaiseLoadingFinished);
                case ConfigStages.ServersConfiguration:
                    var serversConfigEditorVm =
                        _viewModelsFactory.CreateServersConfigEditorVm(RaiseLoadingFinished);

                    // Events from the server editor are relayed unchanged to CameraChanged and
                    // NewLicenseKeyWasInstalled.
                    serversConfigEditorVm.CameraChanged += NotifyCameraChanged;
                    serversConfigEditorVm.NewLicenseKeyWasInstalled += RaiseNewLicenseKeyWasInstalled;

                    return serversConfigEditorVm;
                case ConfigStages.Plans:
                    return _viewModelsFactory.CreatePlansEditorVm(RaiseLoadingFinished);
                case ConfigStages.Permissions:
                    return _viewModelsFactory.CreatePermissionsEditorVm(RaiseLoadingFinished);
                case ConfigStages.ProfilesGridTours:
                    return _viewModelsFactory.CreateProfileGridToursEditorVm(RaiseLoadingFinished);
                case ConfigStages.Automation:
                    // A new automation view model is created on every visit to this stage,
                    // replacing the remembered one.
                    _automationVm = _viewModelsFactory.CreateAutomationVm(
                        RaiseLoadingFinished,
                        _deviceInfoProvider);

                    _automationVm.MoveInCameraRequested += NotifyMoveInCamera;

                    return _automationVm;

                default:
                    // Stages with no editor here, such as NoRights, yield null.
                    return null;
            }
        }

        public void NotifyCameraChanged(Guid channelId)
        {
            CameraChanged?.Invoke(channelId);
        }

        /// <summary>
        /// A move-in-camera request is signalled as CameraChanged with Guid.Empty instead of a
        /// channel id.
        /// </summary>
        public void NotifyMoveInCamera()
        {
            CameraChanged?.Invoke(Guid.Empty);
        }

        /// <summary>
        /// Получает этап конфигурации по умолчанию для пользователя текущей учетной записи
        /// </summary>
        public ConfigStages GetDefaultEditorStageForUser(UserGroup userGroup)
        {
            // Channel rights take priority. Both rights give ChannelsConfiguration, server rights
            // alone give ServersConfiguration, and neither gives NoRights.
            var canConfigureChannels = userGroup.CanConfigureChannels;
            bool canConfigureServers = userGroup.CanConfigureServers;

            if (!canConfigureServers && !canConfigureChannels)
            {
                return ConfigStages.NoRights;
            }

            return !canConfigureChannels ? ConfigStages.ServersConfiguration : ConfigStages.ChannelsConfiguration;
        }

        /// <summary>
        /// Получает запрещенные для редактирования этапы конфигурации данной учетной записи
        /// </summary>
        public List<ConfigStages> GetDisabledStagesForUserGroup(UserGroup userGroup)
        {
            var disabledStages = new List<ConfigStages>();

            // Users who are not junior admins get an empty list, meaning no stage is disabled.
            if (!userGroup.IsJuniorAdmin)
            {
                return disabledStages;
            }

            // Missing channel rights disable the three channel-related stages. For example, a
            // junior admin with only server rights ends up with ChannelsConfiguration,
            // ProfilesGridTours, Automation, Plans and Permissions disabled.
            if (!userGroup.CanConfigureChannels)
            {
                disabledStages.Add(ConfigStages.ChannelsConfiguration);
                disabledStages.Add(ConfigStages.ProfilesGridTours);
                disabledStages.Add(ConfigStages.Automation);
            }

            if (!userGroup.CanConfigureServers)
            {
                disabledStages.Add(ConfigStages.ServersConfiguration);
            }

            // Junior admins never get Plans or Permissions, whatever their other rights.
            disabledStages.Add(ConfigStages.Plans);
            disabledStages.Add(ConfigStages.Permissions);

            return disabledStages;
        }

        #endregion

        #region Private methods

        private void RaiseLoadingFinished()
        {
            LoadingFinished?.Invoke();
        }

        private void RaiseNewLicenseKeyWasInstalled()
        {
            NewLicenseKeyWasInstalled?.Invoke();
        }

        #endregion
    }
}
