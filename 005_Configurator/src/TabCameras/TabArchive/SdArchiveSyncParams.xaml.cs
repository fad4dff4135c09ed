/*
 * Holds a camera's device-side (SD or DVR) archive options for binding: using the device archive,
 * syncing it with the main archive, and SD video correction and stabilization. The device archive,
 * sync, correction and stabilization setters write through to the shared
 * IChannelArchiveSettings.DeviceArchiveSettings. Setters then recompute which options are locked
 * and rebuild validation objects. Each validator reports back through ValidationStatusChanged into
 * the matching ValidationResult property. Setters cascade into one another, so the order of
 * assignments matters. In group-settings mode, dependent flags are not cleared automatically, and
 * the device archive and sync options stay editable.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Archive;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;
using ValidationResult = GUISDK.Validators.ValidationResult;

namespace Configurator.TabCameras.TabArchive
{
    /// <summary>
    /// SdArchive synchronization params.
    /// </summary>
    public partial class SdArchiveSyncParams : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SdArchiveSyncParams" /> class.
        /// </summary>
        public SdArchiveSyncParams()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// View-model behind the SdArchiveSyncParams control. Its validators and device queries depend
    /// on the channel's device type id.
    /// </summary>
    internal class SdArchiveSyncParamsVm : BaseViewModel
    {
        #region Public properties and fields

        public ValidationResult UseDeviceArchiveValidationResult
        {
            get { return NotifyPropertyGet(() => UseDeviceArchiveValidationResult); }
            set { NotifyPropertySet(() => UseDeviceArchiveValidationResult, value); }
        }

        public ValidationResult SdVideoCorrectionValidationResult
        {
            get { return NotifyPropertyGet(() => SdVideoCorrectionValidationResult); }
            set { NotifyPropertySet(() => SdVideoCorrectionValidationResult, value); }
        }
        public ValidationResult SdVideoStabilizationValidationResult
        {
            get { return NotifyPropertyGet(() => SdVideoStabilizationValidationResult); }
            set { NotifyPropertySet(() => SdVideoStabilizationValidationResult, value); }
        }

        public ValidationResult DeviceArchiveSynchronizationValidationResult
        {
            get { return NotifyPropertyGet(() => DeviceArchiveSynchronizationValidationResult); }
            set { NotifyPropertySet(() => DeviceArchiveSynchronizationValidationResult, value); }
        }

        public bool SupportDeviceArchive
        {
            get { return NotifyPropertyGet(() => SupportDeviceArchive); }
            set 
            { 
                NotifyPropertySet(() => SupportDeviceArchive, value);
                // Losing device archive support turns device archive use off for a single camera.
                // Group settings keep the current value.
                if (!SupportDeviceArchive && !_basicCameraSettingsVm.IsGroupSettings)
                {
                    UseDeviceArchive = false;
                }
            }
        }
        public bool SupportSdVideoCorrection
        {
            get { return NotifyPropertyGet(() => SupportSdVideoCorrection); }
            private set
            {
                NotifyPropertySet(() => SupportSdVideoCorrection, value);
                // An unsupported feature clears its active flag, which also writes false into the
                // device archive settings and revalidates.
                if (!SupportSdVideoCorrection)
                {
                    SdVideoCorrectionIsActive = false;
                }
            }
        }
        public bool SupportSdStabilization
        {
            get { return NotifyPropertyGet(() => SupportSdStabilization); }
            private set 
            { 
                NotifyPropertySet(() => SupportSdStabilization, value);
                if (!SupportSdStabilization)
                {
                    SdVideoStabilizationIsActive = false;
                }
            }
        }
        public bool? UseMcArchive
        {
            get { return NotifyPropertyGet(() => UseMcArchive); }
            set 
            { 
                NotifyPropertySet(() => UseMcArchive, value);
                // Turning the main archive off also asks to stop sync for a single camera, but the
                // DeviceArchiveSyncIsActive setter may refuse. A null value leaves sync alone.
                if (UseMcArchive == false && !_basicCameraSettingsVm.IsGroupSettings)
                {
                    DeviceArchiveSyncIsActive = false;
                }
                // Runs after the sync change because the locked state of the device archive
                // options depends on UseMcArchive.
                CheckIsDeviceArchiveDisabled();
                UpdateDeviceArchiveValidationObject();
                UpdateDeviceArchiveSynchronizationValidationObject();
            }
        }

        public bool DeviceArchiveSyncIsEnabled
        {
            get { return NotifyPropertyGet(() => DeviceArchiveSyncIsEnabled); }
            set { NotifyPropertySet(() => DeviceArchiveSyncIsEnabled, value); }
        }

        public bool? UseDeviceArchive
        {
            get { return NotifyPropertyGet(() => UseDeviceArchive); }
            set
            {
                // This equality guard also stops re-entry. CheckIsDeviceArchiveDisabled below
                // calls SetParams, which assigns this property again, and a nested call with an
                // unchanged value returns here.
                if (UseDeviceArchive == value)
                {
                    return;
                }

                // On a device without concurrent access, switching the device archive from off to
                // on forces sync on before the new value is stored.
                if (UseDeviceArchive == false && !_deviceSupportsConcurrentAccess)
                {
                    if (value == true)
                    {
                        DeviceArchiveSyncIsActive = true;
                    }
                }

                NotifyPropertySet(() => UseDeviceArchive, value);
                _channelArchiveSettings.DeviceArchiveSettings.IsDeviceArchiveActive = value;

                // False or null turns off SD correction and stabilization for a single camera.
                if (value != true && !_basicCameraSettingsVm.IsGroupSettings)
                {
                    SdVideoCorrectionIsActive = false;
                    SdVideoStabilizationIsActive = false;
                }

                CheckIsDeviceArchiveDisabled();
                UpdateDeviceArchiveSynchronizationValidationObject();
                UpdateDeviceArchiveValidationObject();
            }
        }

        public bool? DeviceArchiveSyncIsActive
        {
            get { return NotifyPropertyGet(() => DeviceArchiveSyncIsActive); }
            set
            {
                // Turning sync off can be refused. In that case the property and the settings keep
                // their old value.
                if (value == false && ShouldKeepDeviceArchiveSyncActive())
                {
                    return;
                }

                _channelArchiveSettings.DeviceArchiveSettings.IsDeviceArchiveSyncActive = value;
                NotifyPropertySet(() => DeviceArchiveSyncIsActive, value);
                UpdateDeviceArchiveSynchronizationValidationObject();
            }
        }

        /// <summary>
        /// True locks the use-device-archive option. It is set only by
        /// CheckIsDeviceArchiveDisabled, either through SetParams or the group-settings path.
        /// </summary>
        public bool IsDeviceArchiveDisabledToChanged
        {
            get { return NotifyPropertyGet(() => IsDeviceArchiveDisabledToChanged); }
            private set { NotifyPropertySet(() => IsDeviceArchiveDisabledToChanged, value); }
        }

        public bool? SdVideoCorrectionIsActive
        {
            get { return NotifyPropertyGet(() => SdVideoCorrectionIsActive); }
            set
            {
                NotifyPropertySet(() => SdVideoCorrectionIsActive, value);
                _channelArchiveSettings.DeviceArchiveSettings.SdVideoCorrectionIsActive = value;
                UpdateSdVideoCorrectionValidationObject();
            }
        }

        public bool? SdVideoStabilizationIsActive
        {
            get { return NotifyPropertyGet(() => SdVideoStabilizationIsActive); }
            set
            {
                NotifyPropertySet(() => SdVideoStabilizationIsActive, value);
                _channelArchiveSettings.DeviceArchiveSettings.SdVideoStabilizationIsActive = value;
                UpdateSdVideoStabilizationValidationObject();
            }
        }

        /// <summary>
        /// Set only by SetDeviceArchiveParams from the device's storage type flags.
        /// </summary>
        public bool IsStorageTypeSd
        {
            get { return NotifyPropertyGet(() => IsStorageTypeSd); }
            private set { NotifyPropertySet(() => IsStorageTypeSd, value); }
        }

        #endregion

        #region Init

        /// <summary>
        /// Initializes a new instance of the <see cref="SdArchiveSyncParamsVm" /> class.
        /// </summary>
        /// <param name="deviceInfoProvider">Device info service.</param>
        /// <param name="channelArchiveSettings">Channel archive settings.</param>
        /// <param name="basicCameraSettingsVm">Basic camera settings vm.</param>
        /// <param name="userInteractiveService">User interaction service.</param>
        public SdArchiveSyncParamsVm(
            IDeviceArchiveInfoProvider deviceInfoProvider,
            IChannelArchiveSettings channelArchiveSettings,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IUserInteractiveService userInteractiveService)
        {
            // The three channel-count validators are wired before any early return, so they always
            // exist. _useDeviceArchiveValidator exists only for archive-capable devices.
            _deviceInfoProvider = deviceInfoProvider;
            _channelArchiveSettings = channelArchiveSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;
            _userInteractiveService = userInteractiveService;

            _sdVideoCorrectionValidator = new ApplyingChannelsCountValidator();
            _sdVideoCorrectionValidator.ValidationStatusChanged += SdVideoCorrectionValidatorOnValidationStatusChanged;
            _sdVideoStabilizationValidator = new ApplyingChannelsCountValidator();
            _sdVideoStabilizationValidator.ValidationStatusChanged += SdVideoStabilizationValidatorOnValidationStatusChanged;
            _deviceArchiveSynchronizationValidator = new ApplyingChannelsCountValidator();
            _deviceArchiveSynchronizationValidator.ValidationStatusChanged += DeviceArchiveSynchronizationValidatorOnValidationStatusChanged;
            var devTypeId = _channelArchiveSettings.ChannelGeneralSettings.DevTypeId;
            // An empty device type id skips all device queries. Assigning SupportDeviceArchive
            // false still runs its setter, which may clear UseDeviceArchive.
            if (devTypeId == Guid.Empty)
            {
                SupportDeviceArchive = false;
                return;
            }
            SupportDeviceArchive = _deviceInfoProvider.ArchiveIsSupported(devTypeId);
            if (!SupportDeviceArchive)
            {
                return;
            }
            // Stays false whenever the constructor returns above.
            _deviceSupportsConcurrentAccess = _deviceInfoProvider.StorageConcurrentAccessIsSupported(devTypeId);
            _useDeviceArchiveValidator = new UseDeviceArchiveValidator(channelArchiveSettings, _basicCameraSettingsVm, deviceInfoProvider);
            _useDeviceArchiveValidator.ValidationStatusChanged += UseDeviceArchiveValidatorOnValidationStatusChanged;
            // Each assignment runs the UseMcArchive setter. The special recorder license then
            // forces it off, which in turn asks to stop sync.
            UseMcArchive = channelArchiveSettings.IsArchiveActive;
            if (_basicCameraSettingsVm.IsSpecialRecorderLicenseActive)
            {
                UseMcArchive = false;
            }
            // Runs again once UseMcArchive is final so the locked state reflects it.
            // SetDeviceArchiveParams then loads the storage type and SD options.
            CheckIsDeviceArchiveDisabled();
            SetDeviceArchiveParams();
        }

        #endregion

        #region Services

        private readonly UseDeviceArchiveValidator _useDeviceArchiveValidator;
        private readonly ApplyingChannelsCountValidator _sdVideoCorrectionValidator;
        private readonly ApplyingChannelsCountValidator _sdVideoStabilizationValidator;
        private readonly ApplyingChannelsCountValidator _deviceArchiveSynchronizationValidator;
        private readonly IDeviceArchiveInfoProvider _deviceInfoProvider;
        private readonly IChannelArchiveSettings _channelArchiveSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly bool _deviceSupportsConcurrentAccess;

        #endregion

        #region Methods

        /// <summary>
        /// Consults the user service only when sync and the device archive are both on and the
        /// device lacks concurrent access. If the service says sync cannot be turned off, this
        /// returns true and the sync-off request is dropped.
        /// </summary>
        private bool ShouldKeepDeviceArchiveSyncActive()
        {
            var result = false;
            if (DeviceArchiveSyncIsActive == true && UseDeviceArchive == true && !_deviceSupportsConcurrentAccess)
            {
                result = !_userInteractiveService.CanTurnOffSyncDeviceArchiveAndMc();
            }
            return result;
        }

        /// <summary>
        /// Each of these update methods builds a fresh multi-channel validator over the shared
        /// settings. It wraps that validator with the current flag and the camera view-model, then
        /// hands it to the channel-count validator. The result returns through the matching status
        /// handler.
        /// </summary>
        private void UpdateDeviceArchiveSynchronizationValidationObject()
        {
            var isDeviceArchiveSynchronizationEnabledValidator = new DeviceArchiveSynchronizationIsActiveTypeMultiChannelValidator(_channelArchiveSettings);
            var isDeviceArchiveSynchronizationEnabledValidatorWrapper = new EnabledFeatureSettings(DeviceArchiveSyncIsActive, _basicCameraSettingsVm, isDeviceArchiveSynchronizationEnabledValidator);
            _deviceArchiveSynchronizationValidator.UpdateValidationObject(isDeviceArchiveSynchronizationEnabledValidatorWrapper);
        }

        private void UpdateSdVideoStabilizationValidationObject()
        {
            var applyingSdVideoStabilizationValidator = new SdVideoStabilizationIsActiveTypeMultiChannelValidator(_channelArchiveSettings);
            var applyingSdVideoStabilizationValidatorWrapper = new EnabledFeatureSettings(SdVideoStabilizationIsActive, _basicCameraSettingsVm, applyingSdVideoStabilizationValidator);
            _sdVideoStabilizationValidator.UpdateValidationObject(applyingSdVideoStabilizationValidatorWrapper);
        }

        private void UpdateSdVideoCorrectionValidationObject()
        {
            var applyingVideoCorrectionValidator = new SdVideoCorrectionIsActiveTypeMultiChannelValidator(_channelArchiveSettings);
            var applyingVideoCorrectionValidatorWrapper = new EnabledFeatureSettings(SdVideoCorrectionIsActive, _basicCameraSettingsVm, applyingVideoCorrectionValidator);
            _sdVideoCorrectionValidator.UpdateValidationObject(applyingVideoCorrectionValidatorWrapper);
        }

        private void UpdateDeviceArchiveValidationObject()
        {
            // Null-conditional because SupportDeviceArchive's setter can reach here during
            // construction, before this validator is created or when it never is.
            _useDeviceArchiveValidator?.UpdateValidationObject(UseDeviceArchive);
        }

        /// <summary>
        /// The four handlers copy each validator's result into its bound ValidationResult property.
        /// </summary>
        private void DeviceArchiveSynchronizationValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            DeviceArchiveSynchronizationValidationResult = validationResult;
        }

        private void SdVideoStabilizationValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            SdVideoStabilizationValidationResult = validationResult;
        }

        private void SdVideoCorrectionValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            SdVideoCorrectionValidationResult = validationResult;
        }

        private void UseDeviceArchiveValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            UseDeviceArchiveValidationResult = validationResult;
        }

        private void SetDeviceArchiveParams()
        {
            var devTypeId = _channelArchiveSettings.ChannelGeneralSettings.DevTypeId;

            // Set Device Storage type
            _channelArchiveSettings.DeviceArchiveSettings.DeviceStorageType = _deviceInfoProvider.GetDeviceStorageType(devTypeId);
            // DVR is checked first, so a type with both flags counts as not SD. A type with
            // neither flag leaves IsStorageTypeSd unchanged.
            if (_channelArchiveSettings.DeviceArchiveSettings.DeviceStorageType.HasFlag(DeviceStorageType.DVR))
            {
                IsStorageTypeSd = false;
            }
            else if (_channelArchiveSettings.DeviceArchiveSettings.DeviceStorageType.HasFlag(DeviceStorageType.SD))
            {
                IsStorageTypeSd = true;
            }

            // Group settings leave playback speeds untouched. A null list from the provider stays
            // null.
            if (!_basicCameraSettingsVm.IsGroupSettings)
            {
                // Set Archive playback speeds
                var archivePlaybackSpeeds = _deviceInfoProvider.GetArchivePlaybackSpeeds(devTypeId);
                _channelArchiveSettings.ArchivePlaybackSpeeds = archivePlaybackSpeeds?.ToList();
            }

            // Set applying video correction value
            SdVideoCorrectionIsActive = _channelArchiveSettings.DeviceArchiveSettings.SdVideoCorrectionIsActive;
            // Active flags are loaded through their setters, which write the same values back and
            // revalidate. The support flags are set afterwards, so an unsupported feature then
            // clears the flag just loaded.
            SdVideoStabilizationIsActive = _channelArchiveSettings.DeviceArchiveSettings.SdVideoStabilizationIsActive;
            SupportSdVideoCorrection = _deviceInfoProvider.SdVideoCorrectionIsSupported(devTypeId);
            SupportSdStabilization = _deviceInfoProvider.SdVideoStabilizationIsSupported(devTypeId);
        }

        private void SetParamsForGroupSettings()
        {
            // Group mode leaves the values as they are and only unlocks the device archive option
            // and enables sync.
            IsDeviceArchiveDisabledToChanged = false;
            DeviceArchiveSyncIsEnabled = true;
        }

        private void CheckIsDeviceArchiveDisabled()
        {
            if (_basicCameraSettingsVm.IsGroupSettings)
            {
                SetParamsForGroupSettings();
                return;
            }

            var devTypeId = _channelArchiveSettings.ChannelGeneralSettings.DevTypeId;
            // Despite its name, this local holds concurrent-access support, not archive support.
            var supportDeviceArchive = _deviceInfoProvider.StorageConcurrentAccessIsSupported(devTypeId);
            if (_basicCameraSettingsVm.IsSpecialRecorderLicenseActive)
            {
                // Under the special recorder license, the device archive follows concurrent-access
                // support and is locked, while sync is turned off and disabled.
                SetParams(supportDeviceArchive, true, false, false);
            }
            else if (supportDeviceArchive)
            {
                // With concurrent access, the stored values are mirrored and sync stays enabled
                // only while the main archive is on.
                SetParams(_channelArchiveSettings.DeviceArchiveSettings.IsDeviceArchiveActive, false, UseMcArchive == true, _channelArchiveSettings.DeviceArchiveSettings.IsDeviceArchiveSyncActive);
            }
            else
            {
                if (UseMcArchive == true)
                {
                    SetParams(_channelArchiveSettings.DeviceArchiveSettings.IsDeviceArchiveActive, false, true, _channelArchiveSettings.DeviceArchiveSettings.IsDeviceArchiveSyncActive);
                }
                else
                {
                    // Without concurrent access and with the main archive off, the device archive
                    // is forced off and locked.
                    SetParams(false, true, false, false);
                }
            }
        }

        /// <summary>
        /// UseDeviceArchive is assigned first, so when sync is turned off
        /// ShouldKeepDeviceArchiveSyncActive already sees the device archive off and cannot block
        /// it. A false useDeviceArchive replaces the last two arguments with false; null or true
        /// applies them as given.
        /// </summary>
        void SetParams(bool? useDeviceArchive, bool isDeviceArchiveDisabledToChanged, bool deviceArchiveSyncIsEnabled, bool? deviceArchiveSyncIsActive)
        {
            UseDeviceArchive = useDeviceArchive;
            IsDeviceArchiveDisabledToChanged = isDeviceArchiveDisabledToChanged;
            if (useDeviceArchive == false)
            {
                DeviceArchiveSyncIsActive = false;
                DeviceArchiveSyncIsEnabled = false;
                return;
            }
            DeviceArchiveSyncIsActive = deviceArchiveSyncIsActive;
            DeviceArchiveSyncIsEnabled = deviceArchiveSyncIsEnabled;
        }

        #endregion
    }
}
