/*
 * Edits the settings of one channel, or of a group when BasicCameraSettingsVm.IsGroupSettings is
 * set. It does this through child view models for connection, connection testing, permissions,
 * motion detection, analysis and archive, which the factory builds over the same IChannelSettings.
 * The constructor stores dependencies, mirrors the disabled flag and works out edit rights, and
 * InitViewModels must then be called to create the children and wire their events. Child events
 * are forwarded outward as ValidationResultChanged, TreeSettingsChanged, TestableSettingsChanged
 * and ConfigureArchiveExecuted. Changes in camera, motion detection or testable settings rebuild
 * dependent children, moving handlers from old instances to new ones.
 */
namespace Configurator.TabCameras
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Gardalor.Config;
    using Common;
    using GUISDK;
    using GUISDK.Helpers;
    using GUISDK.Validators;
    using MainMenu;
    using SettingsValidator.Connection;
    using TabAnalyze;
    using TabArchive;
    using TabCameras.CommonConfigLogic;
    using TabCameras.TabAnalyze;
    using TabConnection;
    using TabMotionDetection;
    using TabPermissions;
    using TestConnection;

    internal class ChannelSettingsEditorVm : BaseViewModel, IDisposable, IValidationResultProvider
    {
        public event System.Action<List<string>> FullChannelPathChanged;

        public event System.Action<Guid> TreeSettingsChanged;

        public event System.Action ValidationResultChanged;

        public event System.Action TestableSettingsChanged;

        public event System.Action<Guid> ConfigureArchiveExecuted;

        public string ChannelsCountInfoText
        {
            get { return NotifyPropertyGet(() => ChannelsCountInfoText); }
            set { NotifyPropertySet(() => ChannelsCountInfoText, value); }
        }

        public bool IsSmallSize
        {
            get { return NotifyPropertyGet(() => IsSmallSize); }
            set { NotifyPropertySet(() => IsSmallSize, value); }
        }

        /// <summary>
        /// Common config used to build the full channel path, and in the constructor to find the
        /// current user and count user groups.
        /// </summary>
        readonly CommonConfig _cmnConf;

        public ChannelConnectionTestingVm ChannelConnectionTestingVm
        {
            get { return NotifyPropertyGet(() => ChannelConnectionTestingVm); }
            private set { NotifyPropertySet(() => ChannelConnectionTestingVm, value); }
        }
        public ConnectionSettingsVm ConnectionSettingsVm
        {
            get { return NotifyPropertyGet(() => ConnectionSettingsVm); }
            private set { NotifyPropertySet(() => ConnectionSettingsVm, value); }
        }
        public GroupsPermissionsToOneChannelEditorVm GroupsPermissionsToOneChannelEditorVm
        {
            get { return NotifyPropertyGet(() => GroupsPermissionsToOneChannelEditorVm); }
            private set { NotifyPropertySet(() => GroupsPermissionsToOneChannelEditorVm, value); }
        }
        public MotionDetectionSettingsVm MotionDetectionSettingsVm
        {
            get { return NotifyPropertyGet(() => MotionDetectionSettingsVm); }
            private set { NotifyPropertySet(() => MotionDetectionSettingsVm, value); }
        }
        public ChannelAnalyzeSettingsVm ChannelAnalyzeSettingsVm
        {
            get { return NotifyPropertyGet(() => ChannelAnalyzeSettingsVm); }
            private set { NotifyPropertySet(() => ChannelAnalyzeSettingsVm, value); }
        }
        public ValidationResult IsDisabledValidationResult
        {
            get { return NotifyPropertyGet(() => IsDisabledValidationResult); }
            set { NotifyPropertySet(() => IsDisabledValidationResult, value); }
        }
        public bool CanUserEditRights
        {
            get { return NotifyPropertyGet(() => CanUserEditRights); }
            private set { NotifyPropertySet(() => CanUserEditRights, value); }
        }
        public ArchiveSettingsEditorVm ArchiveSettingsEditorVm
        {
            get { return NotifyPropertyGet(() => ArchiveSettingsEditorVm); }
            private set { NotifyPropertySet(() => ArchiveSettingsEditorVm, value); }
        }
        public bool? IsChannelEnabled
        {
            get { return NotifyPropertyGet(() => IsChannelEnabled); }
            set
            {
                NotifyPropertySet(() => IsChannelEnabled, value);
                // Writes the inverse into the model and keeps null as null for a mixed state:
                // setting true writes IsDisabled = false, and null writes null.
                _channelSettings.IsDisabled = value == null ? (bool?)null : !value.Value;
                RaiseTreeSettingsChanged();

                // Null-conditional because the connection view model exists only after
                // InitViewModels, so before that, as in the constructor, this step is skipped.
                ConnectionSettingsVm?.ValidateCurrentServerState();

                _channelDisabledValidator.UpdateValidationObject(IsChannelEnabled);
            }
        }
        public BasicCameraSettingsVm BasicCameraSettingsVm
        {
            get { return NotifyPropertyGet(() => BasicCameraSettingsVm); }
            set { NotifyPropertySet(() => BasicCameraSettingsVm, value); }
        }

        /// <summary>
        /// Shared with the connection testing view model, and reset to Disabled or NotYetRun
        /// whenever testable settings change.
        /// </summary>
        private readonly Configurator.SettingsValidator.Connection.ChannelTestValidator _testingValidator;
        private readonly IChannelSettings _channelSettings;
        private readonly ICamerasViewModelsFactory _camerasViewModelsFactory;
        private readonly IPermissionsToOneChannelSettings _permissionsToOneChannelSettings;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IsChannelDisabledValidator _channelDisabledValidator;

        public ChannelSettingsEditorVm(
            CommonConfig commonConfig,
            ConfiguratorServerInfo configuratorServerInfo, 
            bool isFakeConnect,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IChannelSettings channelSettings, 
            ICamerasViewModelsFactory camerasViewModelsFactory,
            IPermissionsToOneChannelSettings permissionsToOneChannelSettings,
            IDeviceInfoProvider deviceInfoProvider,
            DisabledFeaturesInfo disabledFeaturesInfo,
            string channelsCountInfoText = null)
        {
            _cmnConf = commonConfig;
            ChannelsCountInfoText = channelsCountInfoText;
            _channelSettings = channelSettings;
            _camerasViewModelsFactory = camerasViewModelsFactory;
            _permissionsToOneChannelSettings = permissionsToOneChannelSettings;
            _deviceInfoProvider = deviceInfoProvider;
            // Created before IsChannelEnabled is first assigned below, because that setter updates
            // this validator.
            _channelDisabledValidator = new IsChannelDisabledValidator(
                basicCameraSettingsVm.IsGroupSettings,
                channelSettings.ChannelGeneralSettings);

            // Subscribed before IsChannelEnabled is first assigned, so any status the validator
            // reports for that update lands in IsDisabledValidationResult.
            _channelDisabledValidator.ValidationStatusChanged += ChannelDisabledValidatorOnValidationStatusChanged;

            // The initial value is the inverse of the model's IsDisabled, with null staying null.
            // Going through the setter also writes the same value back and raises
            // TreeSettingsChanged, which has no subscribers yet at this point.
            IsChannelEnabled = _channelSettings.IsDisabled == null ? null : (bool?)!_channelSettings.IsDisabled;

            ProcessFullChannelPath();

            BasicCameraSettingsVm = basicCameraSettingsVm;
            BasicCameraSettingsVm.BasicCameraSettingsChanged += OnBasicCameraSettingsChanged;
            BasicCameraSettingsVm.MotionDetectorSettingsChanged += OnMotionDetectorSettingsChanged;


            _testingValidator = new ChannelTestValidator();

            // Edit rights need the user found by the decrypted password hash to belong to an admin
            // group; a missing user or group gives false.
            User user = commonConfig.FindUserByAuthInfo(configuratorServerInfo.Credentials.PasswordHashDecrypted);
            CanUserEditRights = user?.Group != null && user.Group.IsAdmin;

            if (isFakeConnect)
            {
                CanUserEditRights = true;
            }

            // These checks run in order and the last matching one wins. A fake connection grants
            // rights, but without collaboration and with exactly one user group, rights are denied
            // even then.
            if (!disabledFeaturesInfo.IsCollaboration && commonConfig.UserGroupsCount == 1)
            {
                CanUserEditRights = false;
            }
        }

        /// <summary>
        /// Raised by the motion detection view model; analysis and archive depend on it, so both
        /// are rebuilt while motion detection itself is kept.
        /// </summary>
        private void OnSettingsForAnalyzeChanged()
        {
            ReCreateAnalyzeSettings();
            ReCreateArchiveSettings();
        }

        /// <summary>
        /// Detaches handlers from the current archive view model, replaces it, then attaches the
        /// same handlers to the new one. This way events from the discarded instance no longer
        /// reach this class and nothing is attached twice. Expects InitViewModels to have created
        /// the archive view model.
        /// </summary>
        private void ReCreateArchiveSettings()
        {
            ArchiveSettingsEditorVm.ValidationResultChanged -= OnValidationResultChanged;
            if (ConnectionSettingsVm != null)
            {
                ConnectionSettingsVm.GeneralServerChanged -= ArchiveSettingsEditorVm.NotifyAboutGeneralServerChanged;
            }
            ArchiveSettingsEditorVm = _camerasViewModelsFactory.CreateArchiveSettingsEditorVm(
                _channelSettings, 
                BasicCameraSettingsVm,
                _deviceInfoProvider);
            ArchiveSettingsEditorVm.ValidationResultChanged += OnValidationResultChanged;
            if (ConnectionSettingsVm != null)
            {
                ConnectionSettingsVm.GeneralServerChanged += ArchiveSettingsEditorVm.NotifyAboutGeneralServerChanged;
            }

            ArchiveSettingsEditorVm.ConfigureArchiveEcxecuted += RaiseConfigureArchiveExecuted;
        }

        private void ReCreateAnalyzeSettings()
        {
            // Group settings have no analysis view model, so nothing is created or replaced.
            if (BasicCameraSettingsVm.IsGroupSettings)
            {
                return;
            }

            if (ChannelAnalyzeSettingsVm != null)
            {
                ChannelAnalyzeSettingsVm.TreeSettingsChanged -= RaiseTreeSettingsChanged;
            }

            ChannelAnalyzeSettingsVm = _camerasViewModelsFactory.CreateChannelAnalyzeSettingsVm(
                _channelSettings,
                BasicCameraSettingsVm,
                _deviceInfoProvider);

            ChannelAnalyzeSettingsVm.TreeSettingsChanged += RaiseTreeSettingsChanged;
        }

        /// <summary>
        /// Skipped for group settings. Otherwise every child that depends on the basic camera
        /// settings is rebuilt in turn, and the connection view model is notified.
        /// </summary>
        private void OnBasicCameraSettingsChanged()
        {
            if (BasicCameraSettingsVm.IsGroupSettings)
            {
                return;
            }

            ReCreateAnalyzeSettings();
            ReCreateMotionDetectorSettings();
            ReCreateArchiveSettings();
            ConnectionSettingsVm?.NotifyBasicCameraSettingsChanged();
        }

        /// <summary>
        /// Reports the change with this channel's id from ChannelGeneralSettings.
        /// </summary>
        private void RaiseTreeSettingsChanged()
        {
            TreeSettingsChanged?.Invoke(_channelSettings.ChannelGeneralSettings.Id);
        }

        private void RaiseConfigureArchiveExecuted(Guid serverId)
        {
            ConfigureArchiveExecuted?.Invoke(serverId);
        }

        /// <summary>
        /// Same detach, replace and attach pattern as the archive rebuild; the null check covers a
        /// call before any instance exists.
        /// </summary>
        private void ReCreateMotionDetectorSettings()
        {
            if (MotionDetectionSettingsVm != null)
            {
                MotionDetectionSettingsVm.ValidationResultChanged -= OnValidationResultChanged;
                MotionDetectionSettingsVm.SettingsForAnalyzeChanged -= OnSettingsForAnalyzeChanged;
                if (ConnectionSettingsVm != null)
                {
                    ConnectionSettingsVm.SelectedVideoStreamFormatChanged -= MotionDetectionSettingsVm.NotifySelectedVideoStreamFormatChanged;
                }
            }

            MotionDetectionSettingsVm = _camerasViewModelsFactory.CreateMotionDetectionSettingsVm(
                _channelSettings, 
                BasicCameraSettingsVm,
                _deviceInfoProvider);

            MotionDetectionSettingsVm.SettingsForAnalyzeChanged += OnSettingsForAnalyzeChanged;
            MotionDetectionSettingsVm.ValidationResultChanged += OnValidationResultChanged;
            if (ConnectionSettingsVm != null)
            {
                ConnectionSettingsVm.SelectedVideoStreamFormatChanged += MotionDetectionSettingsVm.NotifySelectedVideoStreamFormatChanged;
            }
        }

        /// <summary>
        /// Reacts only to a rename of the channel being edited, ignoring a null view model or
        /// another channel's id. The path is built from vm.Name rather than _channelSettings.Name.
        /// </summary>
        public void OnChannelNameChanged(ConfigureChannelsTreeViewModel vm)
        {
            if (vm == null || vm.Description.Id != _channelSettings.ChannelGeneralSettings.Id)
            {
                return;
            }
            
            List<string> result = FullChannelPathGetter.GetFullChannelPath(vm.Description.Id, vm.Name, _cmnConf);
            FullChannelPathChanged?.Invoke(result);
        }

        /// <summary>
        /// Raises FullChannelPathChanged with the path built from the stored channel id and name.
        /// </summary>
        public void ProcessFullChannelPath()
        {
            List<string> result = FullChannelPathGetter.GetFullChannelPath(
                _channelSettings.ChannelGeneralSettings.Id,
                _channelSettings.Name, 
                _cmnConf);

            FullChannelPathChanged?.Invoke(result);
        }

        /// <summary>
        /// Builds children in dependency order: permissions first, then (for a single channel)
        /// connection testing and analysis, then motion detection and archive. The connection view
        /// model comes last, and its events are wired to the archive and motion detection instances
        /// that exist at that moment.
        /// </summary>
        public void InitViewModels()
        {
            bool isChannelSettings = !BasicCameraSettingsVm.IsGroupSettings;

            GroupsPermissionsToOneChannelEditorVm = _camerasViewModelsFactory.CreateGroupsPermissionsToOneChannelEditorVm(isChannelSettings, BasicCameraSettingsVm, _permissionsToOneChannelSettings);
            GroupsPermissionsToOneChannelEditorVm.ShowHeader = false;

            // Connection testing and analysis exist only for single channel settings.
            if (!BasicCameraSettingsVm.IsGroupSettings)
            {
                ChannelConnectionTestingVm = _camerasViewModelsFactory.CreateChannelConnectionTestingVm(
                    _channelSettings,
                    _testingValidator,
                    BasicCameraSettingsVm,
                    _deviceInfoProvider);

                ChannelConnectionTestingVm.ValidationResultChanged += OnValidationResultChanged;
                ReCreateAnalyzeSettings();
            }

            MotionDetectionSettingsVm = _camerasViewModelsFactory.CreateMotionDetectionSettingsVm(
                _channelSettings,
                BasicCameraSettingsVm,
                _deviceInfoProvider);

            MotionDetectionSettingsVm.SettingsForAnalyzeChanged += OnSettingsForAnalyzeChanged;

            MotionDetectionSettingsVm.ValidationResultChanged += OnValidationResultChanged;

            ArchiveSettingsEditorVm = _camerasViewModelsFactory.CreateArchiveSettingsEditorVm(
                _channelSettings, 
                BasicCameraSettingsVm,
                _deviceInfoProvider);

            ArchiveSettingsEditorVm.ValidationResultChanged += OnValidationResultChanged;

            ArchiveSettingsEditorVm.ConfigureArchiveEcxecuted += RaiseConfigureArchiveExecuted;

            ConnectionSettingsVm = _camerasViewModelsFactory.CreateConnectionSettingsVm(
                _channelSettings, 
                BasicCameraSettingsVm, 
                _deviceInfoProvider);

            ConnectionSettingsVm.TestableSettingsChanged += ChannelTabVmOnTestableSettingsChanged;
            // These handlers are bound to the current archive and motion detection instances.
            // After those are recreated, the recreate methods move the handlers to the new ones.
            ConnectionSettingsVm.GeneralServerChanged += ArchiveSettingsEditorVm.NotifyAboutGeneralServerChanged;

            ConnectionSettingsVm.SelectedVideoStreamFormatChanged += MotionDetectionSettingsVm.NotifySelectedVideoStreamFormatChanged;

            // For group settings, the connection view model's validation and tree events stay
            // unhooked.
            if (BasicCameraSettingsVm.IsGroupSettings)
            {
                return;
            }

            ConnectionSettingsVm.ValidationResultChanged += OnValidationResultChanged;
            ConnectionSettingsVm.TreeSettingsChanged += RaiseTreeSettingsChanged;
        }

        /// <summary>
        /// Requires InitViewModels to have created the permissions editor.
        /// </summary>
        public void ApplyChangesForPermissions()
        {
            GroupsPermissionsToOneChannelEditorVm.ApplyChanges();
        }

        /// <summary>
        /// Removes all subscribers of three outward events by setting them to null.
        /// </summary>
        public void Dispose()
        {
            FullChannelPathChanged = null;
            TreeSettingsChanged = null;
            ValidationResultChanged = null;
        }

        public List<ValidationResult> GetValidationResults()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checks only the archive and motion detection children, and both must report true. A
        /// missing child yields null, which counts as false.
        /// </summary>
        public bool AreSettingsCorrect()
        {
            bool? connectionIsCorrect = ArchiveSettingsEditorVm?.AreSettingsCorrect();
            bool? motionDetectionIsCorrect = MotionDetectionSettingsVm?.AreSettingsCorrect();

            if (connectionIsCorrect == true && motionDetectionIsCorrect == true)
            {
                return true;
            }

            return false;
        }

        private void OnValidationResultChanged()
        {
            ValidationResultChanged?.Invoke();
        }

        /// <summary>
        /// Runs when connection settings that affect testing change. Listeners are told first, then
        /// analysis, motion detection and archive are rebuilt, a single channel's test preview is
        /// cleared and its fields refreshed, and the test status is reset.
        /// </summary>
        private void ChannelTabVmOnTestableSettingsChanged()
        {
            TestableSettingsChanged?.Invoke();

            ReCreateAnalyzeSettings();
            ReCreateMotionDetectorSettings();
            ReCreateArchiveSettings();

            if (!BasicCameraSettingsVm.IsGroupSettings)
            {
                ChannelConnectionTestingVm?.ClearPreview();
                ChannelConnectionTestingVm?.RefreshFieldsFromSecChannel(true);
            }
            // IsDisabled true gives Disabled, while false or null gives NotYetRun, so any earlier
            // test result no longer counts.
            _testingValidator?.UpdateValidationObject(_channelSettings.IsDisabled == true ? ChannelConnectionTestStatus.Disabled : ChannelConnectionTestStatus.NotYetRun);
        }

        private void ChannelDisabledValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            IsDisabledValidationResult = validationResult;
        }

        /// <summary>
        /// Raised by BasicCameraSettingsVm; only analysis is rebuilt here, unlike on a basic camera
        /// settings change.
        /// </summary>
        private void OnMotionDetectorSettingsChanged()
        {
            ReCreateAnalyzeSettings();
        }
    }
}
