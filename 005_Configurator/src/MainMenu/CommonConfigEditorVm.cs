/*
 * Drives the main configuration editor: it picks the stage the signed-in user may open, builds
 * each stage's editor through ConfigStagesCreator, and links the settings change detector to
 * ConfigChangeVm and to the applying view model. A normal stage change saves and disposes the old
 * editor, then builds the new one on a worker thread while IsLoading stays true until the creator
 * reports it has finished. ConfigureArchive and OnCameraChanged set _stageWasForcedCreated
 * instead, so the setter only closes the old editor and they build the new one themselves at once.
 * After a config is applied, the local copy and the detector are brought up to date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.Common;
using Configurator.MainMenu.SettingsChange;
using Configurator.TabApplying;
using Configurator.TabCameras;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabPlans;
using Configurator.TabServers;
using GUISDK.GuiEngine;
using GUISDK.Helpers;

namespace Configurator.MainMenu
{
    internal class CommonConfigEditorVm : BaseViewModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// True only while ConfigureArchive or OnCameraChanged switch stages; it makes the
        /// CurrentStage setter skip both its same-stage check and its background editor build.
        /// </summary>
        private bool _stageWasForcedCreated;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IConfiguratorSwitch _configuratorSwitch;
        private readonly IWindowPresenter _windowPresenter;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly CommonConfigCopyHolder _configCopyHolder;
        private readonly ApplyingConfigVm _applyingConfigVm;
        private readonly SettingsChangeDetectorStarter _settingsChangeDetectorStarter;
        private readonly ConfigStagesCreator _configStagesCreator;
        private readonly global::DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly bool _isFakeConnect;
        private readonly IServerSettingsModifier _serverSettingsModifier;

        #endregion

        #region Constructor

        public CommonConfigEditorVm(ConfiguratorServerInfo configuratorServerInfo,
            global::DisabledFeaturesInfo disabledFeaturesInfo,
            IUserInteractiveService userInteractiveService,
            IConfiguratorSwitch configuratorSwitch,
            CommonConfigCopyHolder configCopyHolder,
            IWindowPresenter windowPresenter,
            IAdvancedConfigProvider advancedConfigProvider,
            global::DeviceInfoProvider deviceInfoProvider,
            bool isFakeConnect,
            IServerSettingsModifier serverSettingsModifier,
            IViewModelsFactory viewModelsFactory,
            IAnalystMapProvider analystMapProvider)
        {
            _isFakeConnect = isFakeConnect;
            _serverSettingsModifier = serverSettingsModifier;
            _windowPresenter = windowPresenter;
            _userInteractiveService = userInteractiveService;
            _configuratorSwitch = configuratorSwitch;
            _configCopyHolder = configCopyHolder;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _configuratorServerInfo = configuratorServerInfo;

            var authInfo = configuratorServerInfo.Credentials.GetAuthInfo();
            // In fake connect mode the first user in the config is used, which needs at least one
            // user; otherwise the user matching the connection credentials is looked up.
            var user = isFakeConnect
                ? _configCopyHolder.CommonConfig.Users.First()
                : _configCopyHolder.CommonConfig.FindUserByAuthInfo(authInfo);

            _configStagesCreator = new ConfigStagesCreator(deviceInfoProvider, viewModelsFactory);
            // IsLoading is set in the CurrentStage setter and cleared only through this event.
            _configStagesCreator.LoadingFinished += () => IsLoading = false;
            _configStagesCreator.CameraChanged += OnCameraChanged;

            // The detector must exist before CurrentStage is set below, because a normal stage
            // change starts ChangeCurrentEditor, which subscribes to it.
            _settingsChangeDetectorStarter = new SettingsChangeDetectorStarter(_configCopyHolder.CommonConfig, advancedConfigProvider, analystMapProvider);
            _configStagesCreator.NewLicenseKeyWasInstalled += _settingsChangeDetectorStarter.NotifyNewLicenseKeyWasInstalled;

            // Setting the stage here already starts the first editor build on a worker thread,
            // unless the user has no rights; in that case a placeholder editor is set and none is
            // built.
            CurrentStage = _configStagesCreator.GetDefaultEditorStageForUser(user.Group);
            if (CurrentStage == ConfigStages.NoRights)
            {
                CurrentEditorVm = new NoRightsVm();
            }

            List<ConfigStages> disabledStages = _configStagesCreator.GetDisabledStagesForUserGroup(user.Group);
            DisabledStages = new ObservableCollection<ConfigStages>(disabledStages);

            ConfigChangeVm = new ConfigChangeVm();
            ConfigChangeVm.ApplyIsBlocked += value => IsConfigNotActual = value;
            ConfigChangeVm.StorageIsBlocked += value => StorageIsBlocked = value;

            _applyingConfigVm = viewModelsFactory.CreateApplyingConfigVm();
            _applyingConfigVm.ConfigUpdated += async config => await OnConfigUpdatedAsync(config);
            // Checking whether the config is still current stops once an apply starts.
            _applyingConfigVm.StartConfigUpdated += _settingsChangeDetectorStarter.StopCheckingForActualConfig;

            // Runs last because it binds methods of ConfigChangeVm and _applyingConfigVm, which
            // must both exist by now.
            SubscribeOnSettingsChangeDetector();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            _applyingConfigVm.Dispose();
            (CurrentEditorVm as IDisposable)?.Dispose();
            _settingsChangeDetectorStarter.Dispose();
            _configStagesCreator.Dispose();
            // Drops all StageChanged subscribers so they are not called after disposal.
            StageChanged = null;
        }

        #endregion

        #region Events

        public event Action StageChanged;

        #endregion

        #region Properties

        public ConfigStages? CurrentStage
        {
            get { return NotifyPropertyGet(() => CurrentStage); }
            set
            {
                // Setting the same stage again does nothing, so the current editor is not rebuilt;
                // a forced switch still saves and disposes the old editor before it builds its own.
                if (CurrentStage == value && !_stageWasForcedCreated)
                {
                    return;
                }

                NotifyPropertySet(() => CurrentStage, value);

                // The NoRights stage is stored, but no editor is closed or built for it.
                if (value == ConfigStages.NoRights)
                {
                    return;
                }

                IsLoading = true;
                // The old editor saves its pending work and is disposed before StageChanged is
                // raised, so listeners see no editor rather than the previous one.
                CompleteCurrentSettingsBeforeClose();

                // The closing servers editor no longer forwards camera moves.
                if (CurrentEditorVm is ServersConfigEditorVm closingServersEditorVm)
                {
                    closingServersEditorVm.CameraChanged -= _configStagesCreator.NotifyCameraChanged;
                }

                StageChanged?.Invoke();

                // A forced switch returns here, and the caller builds the new editor itself right
                // after this setter returns.
                if (_stageWasForcedCreated)
                {
                    return;
                }

                // The build is not awaited, so the setter returns at once and the new editor
                // appears later.
                Task.Run(() => ChangeCurrentEditor());
            }
        }

        public ObservableCollection<ConfigStages> DisabledStages
        {
            get { return NotifyPropertyGet(() => DisabledStages); }
            set { NotifyPropertySet(() => DisabledStages, value); }
        }

        public ConfigChangeVm ConfigChangeVm
        {
            get { return NotifyPropertyGet(() => ConfigChangeVm); }
            private set { NotifyPropertySet(() => ConfigChangeVm, value); }
        }

        public bool IsSmallSize
        {
            get { return NotifyPropertyGet(() => IsSmallSize); }
            set
            {
                NotifyPropertySet(() => IsSmallSize, value);
                ConfigChangeVm.IsSmallSize = value;
                // Only the channels editor takes the size flag; other editors are not told.
                if (CurrentEditorVm is ChannelsConfigEditorVm channelsEditorVm)
                {
                    channelsEditorVm.IsSmallSize = value;
                }
            }
        }

        public bool IsConfigNotActual
        {
            get { return NotifyPropertyGet(() => IsConfigNotActual); }
            set { NotifyPropertySet(() => IsConfigNotActual, value); }
        }

        public bool StorageIsBlocked
        {
            get { return NotifyPropertyGet(() => StorageIsBlocked); }
            set { NotifyPropertySet(() => StorageIsBlocked, value); }
        }

        public bool IsLoading
        {
            get { return NotifyPropertyGet(() => IsLoading); }
            set { NotifyPropertySet(() => IsLoading, value); }
        }

        public BaseViewModel CurrentEditorVm
        {
            get { return NotifyPropertyGet(() => CurrentEditorVm); }
            set { NotifyPropertySet(() => CurrentEditorVm, value); }
        }

        /// <summary>
        /// A new command object is made on every read of these properties.
        /// </summary>
        public Gardalor.GUI.RelayCommand ApplyCommand => new Gardalor.GUI.RelayCommand(ApplyExecuted);

        public Gardalor.GUI.RelayCommand RestartCommand => new Gardalor.GUI.RelayCommand(RestartExecuted);

        #endregion

        #region Methods

        /// <summary>
        /// A wait dialog stays open while the local copy is compared with the stored config.
        /// Unchanged config closes without asking; otherwise the user decides whether unsaved
        /// changes may be dropped.
        /// </summary>
        public async Task<bool> CanBeClosed()
        {
            var waitDialog = new WaitDialogWithoutAction();
            waitDialog.ShowAndRun(1, Localization.Strings.Configurator.GeneralEditor.CheckingConfiguration, true, "");
            var isConfigChanged = await _configCopyHolder.IsConfigChanged();
            waitDialog.Close();

            if (!isConfigChanged)
            {
                return true;
            }

            return _userInteractiveService.CanCloseWithoutSavingConfig();
        }

        public void StartSettingsChangeDetector(CommonConfig commonConfig)
        {
            // No detector is started for a fake connection.
            if (!_isFakeConnect)
            {
                _settingsChangeDetectorStarter.StartDetectorAsync(commonConfig);
            }
        }

        public void ConfigureArchive(Guid serverId)
        {
            // The flag lets the setter close the current editor even when the servers stage is
            // already active, and stops it from starting a background build, since the editor is
            // built and pointed at the server right here.
            _stageWasForcedCreated = true;
            CurrentStage = ConfigStages.ServersConfiguration;
            CurrentEditorVm = _configStagesCreator.ChangeCurrentEditor(ConfigStages.ServersConfiguration, this);
            ((ServersConfigEditorVm)CurrentEditorVm).NotifyServerChanged(serverId);
            _stageWasForcedCreated = false;

            // An unknown server id still leaves the servers editor open but shows no server
            // settings.
            var server = _configCopyHolder.CommonConfig.Servers.FirstOrDefault(s => s.Id == serverId);
            if (server == null)
            {
                return;
            }

            var isReplicationServer = server.IsReplicationServer;
            _serverSettingsModifier.ChangeServerSettings(serverId, isReplicationServer, _configCopyHolder.CommonConfig,
                _configuratorServerInfo.credentials, _disabledFeaturesInfo);
        }

        private void OnCameraChanged(Guid cameraId)
        {
            _stageWasForcedCreated = true;
            CurrentStage = ConfigStages.ChannelsConfiguration;
            var channelsEditorVm = _configStagesCreator.ChangeCurrentEditor(ConfigStages.ChannelsConfiguration, this) as ChannelsConfigEditorVm;
            // Guid.Empty only switches to the channels stage without selecting a camera. If the
            // creator returns another editor type, the cast yields null and the camera is not
            // passed on.
            if (cameraId != Guid.Empty)
            {
                channelsEditorVm?.OnCameraChanged(cameraId);
            }
            CurrentEditorVm = channelsEditorVm;
            _stageWasForcedCreated = false;
        }

        private void SubscribeOnSettingsChangeDetector()
        {
            _settingsChangeDetectorStarter.ConfigStageChanged += OnConfigStageChanged;
            _settingsChangeDetectorStarter.ModificationAdded += _applyingConfigVm.AddModification;
            _settingsChangeDetectorStarter.ModificationRemoved += _applyingConfigVm.RemoveModification;
            _settingsChangeDetectorStarter.ConfigChangedRemotely += ConfigChangeVm.NotifyActualityConfigChanged;
            _settingsChangeDetectorStarter.ConfigChangedLocally += ConfigChangeVm.NotifyConfigChangedLocally;
            _settingsChangeDetectorStarter.StorageAvailabilityChanged += ConfigChangeVm.NotifyStorageAvailabilityChanged;
        }

        private void OnConfigStageChanged(ConfigStages stage, bool isSettingChanged)
        {
            ConfigChangeVm.NotifySettingsChanged(stage, isSettingChanged);
        }

        private void ApplyExecuted(object obj)
        {
            _applyingConfigVm.CheckErrorsAndWarnings();
            var options = new WindowPresenterOptions(false, WindowBottomButtons.None, true);
            _windowPresenter.ShowOkCancel(_applyingConfigVm, options);
        }

        private async void RestartExecuted(object obj)
        {
            var isAuthInfoChanged = await _applyingConfigVm.IsAuthInfoChanged();
            await _configuratorSwitch.ReConnectAsync(_configuratorServerInfo.Credentials, isAuthInfoChanged);
        }

        private void ChangeCurrentEditor()
        {
            // The storage availability handler is attached only while the servers stage is built
            // here. Forced switches do not pass through this method, so they leave the
            // subscription as it was.
            if (CurrentStage == ConfigStages.ServersConfiguration)
            {
                _settingsChangeDetectorStarter.StorageAvailabilityChanged += OnStorageAvailabilityChanged;
            }
            else
            {
                _settingsChangeDetectorStarter.StorageAvailabilityChanged -= OnStorageAvailabilityChanged;
            }

            (CurrentEditorVm as IDisposable)?.Dispose();

            // No editor is built while the stage is still null.
            if (CurrentStage.HasValue)
            {
                CurrentEditorVm = _configStagesCreator.ChangeCurrentEditor(CurrentStage.Value, this);
            }
        }

        private void CompleteCurrentSettingsBeforeClose()
        {
            if (CurrentEditorVm == null)
            {
                return;
            }

            // Each editor finishes its own work first: the channels editor drops its event
            // handlers and a plans editor saves its plan, before the config is told its channels
            // changed and the editor is disposed.
            if (CurrentEditorVm is ChannelsConfigEditorVm channelsEditorVm)
            {
                channelsEditorVm.DetachOldEvents();
            }

            (CurrentEditorVm as PlansEditorVm)?.SavePlan_New();
            _configCopyHolder.CommonConfig.NotifyChannelsConfigChanged((UserGroup)null);
            (CurrentEditorVm as IDisposable)?.Dispose();
            CurrentEditorVm = null;
        }

        private void OnStorageAvailabilityChanged(bool value)
        {
            if (CurrentEditorVm == null)
            {
                return;
            }

            // Updates reach the editor only while the servers stage is current, since only the
            // servers editor takes them.
            if (CurrentStage == ConfigStages.ServersConfiguration)
            {
                ((ServersConfigEditorVm)CurrentEditorVm).NotifyStorageAvailablityChanged(value);
            }
        }

        private async Task OnConfigUpdatedAsync(CommonConfig commonConfig)
        {
            // The connection info is refreshed from the bindings and channel ids of the newly
            // applied config before any editor is told about it.
            var channelBindings = new ConfigChannelBindings(
                Gardalor.ConstructionHelper.CreateNewInstance<Dictionary<Guid, ChannelBindings>>(commonConfig.ChannelsBindings));
            var channelIds = commonConfig.ChannelsConfig.SecChannels.Select(channel => channel.Id).ToList();
            _configuratorServerInfo.UpdateInfoFromConfig(channelBindings, channelIds);

            (CurrentEditorVm as ChannelsConfigEditorVm)?.NotifyAboutConfigApplied();

            // Waits in 500 ms steps while a copy of the config is being made, so the copy holder
            // is not updated during that. For example, a copy finishing after 1.2 s delays the
            // update by 1.5 s.
            while (_configCopyHolder.IsCopyMaking)
            {
                await Task.Delay(500);
            }

            await Task.Run(() => { _configCopyHolder.UpdateCommonConfigAsync(commonConfig); });
            // The detector receives the applied config last, after the copy holder.
            await _settingsChangeDetectorStarter.UpdateCommonConfigAsync(commonConfig);
        }

        #endregion
    }
}
