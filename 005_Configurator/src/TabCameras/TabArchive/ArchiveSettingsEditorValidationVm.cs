/*
 * Gathers the validation results for a camera's archive settings and exposes each one as a
 * bindable property. The constructor builds one validator per setting and attaches a handler that
 * copies each reported ValidationResult into its matching property. It then runs the archive mode
 * and server availability validators once. Six of the validators are
 * ApplyingChannelsCountValidator instances. Each of their Update methods reads a flag from the
 * shared IChannelArchiveSettings, wraps a feature-specific multi-channel validator in
 * EnabledFeatureSettings together with the camera settings view model, and hands that wrapper
 * over. Callers refresh validation through UpdateValidators or the individual Update methods after
 * settings change.
 */
using System;
using System.Collections.Generic;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Archive;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabArchive
{
    /// <summary>
    /// Through IValidationResultProvider only the recording-temp result is exposed and signalled to
    /// other code. The other results are reachable only through their own properties.
    /// </summary>
    internal class ArchiveSettingsEditorValidationVm : BaseViewModel, IValidationResultProvider
    {
        /// <summary>
        /// This property and the next three have public setters, so code outside the class can
        /// overwrite them. The remaining results are written only by their validator handlers.
        /// </summary>
        public ValidationResult ThinningValidationResult
        {
            get => NotifyPropertyGet(() => ThinningValidationResult);
            set => NotifyPropertySet(() => ThinningValidationResult, value);
        }

        public ValidationResult ArchiveModeValidationResult
        {
            get => NotifyPropertyGet(() => ArchiveModeValidationResult);
            set => NotifyPropertySet(() => ArchiveModeValidationResult, value);
        }

        public ValidationResult ManualScheduleValidationResult
        {
            get => NotifyPropertyGet(() => ManualScheduleValidationResult);
            set => NotifyPropertySet(() => ManualScheduleValidationResult, value);
        }
        public ValidationResult ServerArchiveSettingsAvailabilityValidationResult
        {
            get => NotifyPropertyGet(() => ServerArchiveSettingsAvailabilityValidationResult);
            set => NotifyPropertySet(() => ServerArchiveSettingsAvailabilityValidationResult, value);
        }

        public ValidationResult IsUseArchiveValidationResult
        {
            get => NotifyPropertyGet(() => IsUseArchiveValidationResult);
            private set => NotifyPropertySet(() => IsUseArchiveValidationResult, value);
        }

        public ValidationResult ArchiveStreamTypeValidationResult
        {
            get => NotifyPropertyGet(() => ArchiveStreamTypeValidationResult);
            private set => NotifyPropertySet(() => ArchiveStreamTypeValidationResult, value);
        }

        public ValidationResult AllowChangeArchiveStreamValidationResult
        {
            get => NotifyPropertyGet(() => AllowChangeArchiveStreamValidationResult);
            private set => NotifyPropertySet(() => AllowChangeArchiveStreamValidationResult, value);
        }

        public ValidationResult ArchiveSoundRecValidationResult
        {
            get => NotifyPropertyGet(() => ArchiveSoundRecValidationResult);
            private set => NotifyPropertySet(() => ArchiveSoundRecValidationResult, value);
        }

        public ValidationResult ArchiveRecTempValidationResult
        {
            get => NotifyPropertyGet(() => ArchiveRecTempValidationResult);
            private set => NotifyPropertySet(() => ArchiveRecTempValidationResult, value);
        }

        public ValidationResult ArchiveRecordingTempIsActiveValidationResult
        {
            get => NotifyPropertyGet(() => ArchiveRecordingTempIsActiveValidationResult);
            private set => NotifyPropertySet(() => ArchiveRecordingTempIsActiveValidationResult, value);
        }

        /// <summary>
        /// Raised only from the recording-temp handler, after ArchiveRecTempValidationResult has
        /// been stored, so subscribers that call GetValidationResults see the new value.
        /// </summary>
        public event Action ValidationResultChanged;

        public ArchiveSettingsEditorValidationVm(IChannelArchiveSettings channelArchiveSettings,
            BasicCameraSettingsVm basicCameraSettingsVm, IChannelServerProvider channelServerProvider)
        {
            _channelArchiveSettings = channelArchiveSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;

            // The handler is attached before the first UpdateArchiveModeValidator call, so any
            // status raised by that call already lands in ArchiveModeValidationResult.
            _archiveModeValidator = new ArchiveModeValidator(channelArchiveSettings, _basicCameraSettingsVm);
            _archiveModeValidator.ValidationStatusChanged += ArchiveModeValidatorOnValidationStatusChanged;
            UpdateArchiveModeValidator();

            // The thinning validator is not run here, and UpdateValidators does not run it either.
            // ThinningValidationResult is filled only after UpdateThinningValidator is called
            // separately.
            _thinningValidator = new ThinningSettingsValidator(channelArchiveSettings.ThinningSettings, _basicCameraSettingsVm);
            _thinningValidator.ValidationStatusChanged += ThinningValidatorOnValidationStatusChanged;
            // The validator receives the IsGroupSettings value that is current at construction,
            // not a later one.
            _archiveRecTempValidator = new ArchiveRecTempValidator(channelArchiveSettings, _basicCameraSettingsVm.IsGroupSettings);
            _archiveRecTempValidator.ValidationStatusChanged += ArchiveRecTempValidatorOnValidationStatusChanged;

            // None of the six ApplyingChannelsCountValidator instances created below is updated in
            // the constructor. Each gets its EnabledFeatureSettings later from its own Update
            // method.
            _archiveRecordingTempIsActiveValidator = new ApplyingChannelsCountValidator();
            _archiveRecordingTempIsActiveValidator.ValidationStatusChanged += ArchiveRecordingTempIsActiveValidatorOnValidationStatusChanged;

            _allowChangeArchiveStreamValidator = new ApplyingChannelsCountValidator();
            _allowChangeArchiveStreamValidator.ValidationStatusChanged += AllowChangeArchiveStreamValidatorOnValidationStatusChanged;

            _isUseArchiveValidator = new ApplyingChannelsCountValidator();
            _isUseArchiveValidator.ValidationStatusChanged += IsUseArchiveValidatorOnValidationStatusChanged;

            _archiveStreamTypeValidator = new ApplyingChannelsCountValidator();
            _archiveStreamTypeValidator.ValidationStatusChanged += ArchiveStreamTypeValidatorOnValidationStatusChanged;

            _archiveSoundRecValidator = new ApplyingChannelsCountValidator();
            _archiveSoundRecValidator.ValidationStatusChanged += ArchiveSoundRecValidatorOnValidationStatusChanged;

            _manualScheduleValidator = new ApplyingChannelsCountValidator();
            _manualScheduleValidator.ValidationStatusChanged += ManualScheduleValidatorOnValidationStatusChanged;

            _serverArchiveSettingsAvailabilityValidator =
                new ServerArchiveSettingsAvailabilityValidator(channelArchiveSettings, channelServerProvider);
            _serverArchiveSettingsAvailabilityValidator.ValidationStatusChanged +=
                ServerArchiveSettingsAvailabilityOnValidationStatusChanged;
            // This is the only call that refreshes server availability during normal updates,
            // because UpdateValidators leaves this validator out.
            UpdateServerArchiveSettingsAvailabilityValidator();
        }


        /// <summary>
        /// Returns a new list holding a single entry, ArchiveRecTempValidationResult. This matches
        /// the only result that raises ValidationResultChanged.
        /// </summary>
        public List<ValidationResult> GetValidationResults()
        {
            var validationResults = new List<ValidationResult>
            {
                ArchiveRecTempValidationResult
            };

            return validationResults;
        }

        /// <summary>
        /// Refreshes every validator except thinning and server availability, in a fixed order that
        /// ends with archive mode and manual schedule. scheduleWasApplied affects only the manual
        /// schedule step.
        /// </summary>
        public void UpdateValidators(bool scheduleWasApplied)
        {
            UpdateArchiveSoundRecSettingsValidator();
            UpdateArchiveStreamTypeSettingsValidator();
            UpdateArchiveRecordingTempIsActiveValidator();
            UpdateArchiveRecTempValidator();
            UpdateArchiveSettingsValidator();
            UpdateAllowChangeArchiveStreamValidator();
            UpdateArchiveModeValidator(scheduleWasApplied);
        }

        /// <summary>
        /// Maps the bool onto the manual schedule flag. true becomes isActive true and false
        /// becomes null, so this path never passes false.
        /// </summary>
        public void UpdateArchiveModeValidator(bool scheduleWasApplied)
        {
            UpdateArchiveModeValidator();
            if (scheduleWasApplied)
            {
                UpdateManualScheduleValidator(true);
                return;
            }

            UpdateManualScheduleValidator(null);
        }

        public void UpdateManualScheduleValidator(bool? isActive)
        {
            // A new multi-channel validator and a new wrapper are built from the shared settings
            // on every call. They are then handed to the one long-lived _manualScheduleValidator.
            var arcModeValidator = new ManualScheduleMultiChannelValidator(_channelArchiveSettings);

            var enabledValidator=new EnabledFeatureSettings(isActive, _basicCameraSettingsVm, arcModeValidator);
            _manualScheduleValidator.UpdateValidationObject(enabledValidator);
        }

        public void UpdateServerArchiveSettingsAvailabilityValidator()
        {
            _serverArchiveSettingsAvailabilityValidator.UpdateValidationObject();
        }

        public void UpdateArchiveSoundRecSettingsValidator()
        {
            // Follows the same pattern as the other feature updates: read the current flag, build
            // the feature validator, wrap both with the camera settings view model, and pass the
            // result to the counting validator.
            var isSoundRecActive = _channelArchiveSettings.IsSoundRecActive;
            var arcSoundRecValidator =
                new ArchiveSoundRecIsActiveMultiChannelValidator(_channelArchiveSettings);
            var enabledValidator =
                new EnabledFeatureSettings(isSoundRecActive, _basicCameraSettingsVm, arcSoundRecValidator);
            _archiveSoundRecValidator.UpdateValidationObject(enabledValidator);
        }

        public void UpdateArchiveStreamTypeSettingsValidator()
        {
            var archiveStream = _channelArchiveSettings.ArchiveStreamType;
            var archiveStreamTypeMultiChannelValidator =
                new ArchiveStreamTypeMultiChannelValidator(_channelArchiveSettings);
            EnabledFeatureSettings enabledValidator;
            // Stream type has no on/off flag, so its presence is used instead. A null
            // ArchiveStreamType gives a null flag and any set value gives true, so false is never
            // passed.
            if (archiveStream == null)
            {
                enabledValidator = new EnabledFeatureSettings(null, _basicCameraSettingsVm,
                    archiveStreamTypeMultiChannelValidator);
            }
            else
            {
                enabledValidator = new EnabledFeatureSettings(true, _basicCameraSettingsVm,
                    archiveStreamTypeMultiChannelValidator);
            }
            _archiveStreamTypeValidator.UpdateValidationObject(enabledValidator);
        }

        public void UpdateArchiveModeValidator()
        {
            _archiveModeValidator.UpdateValidationObject();
        }

        /// <summary>
        /// Not called by the constructor or UpdateValidators, so thinning changes must trigger this
        /// method directly.
        /// </summary>
        public void UpdateThinningValidator()
        {
            _thinningValidator.UpdateValidationObject();
        }

        public void UpdateArchiveSettingsValidator()
        {
            // IsArchiveActive serves as the enabled flag for the use-archive multi-channel check.
            var isArchiveActive = _channelArchiveSettings.IsArchiveActive;
            var archiveSettingsValidator = new UseArchiveMultiChannelValidator(_channelArchiveSettings);
            var enabledValidator = new EnabledFeatureSettings(isArchiveActive, _basicCameraSettingsVm,
                archiveSettingsValidator);

            _isUseArchiveValidator.UpdateValidationObject(enabledValidator);
        }

        public void UpdateAllowChangeArchiveStreamValidator()
        {
            var isAllowingChangeArchiveStreamActive = _channelArchiveSettings.IsAllowingChangeArchiveStreamActive;
            var allowChangeArchiveStreamValidator =
                new AllowChangeArchiveStreamMultiChannelValidator(_channelArchiveSettings);
            var enabledValidator = new EnabledFeatureSettings(isAllowingChangeArchiveStreamActive,
                _basicCameraSettingsVm, allowChangeArchiveStreamValidator);

            _allowChangeArchiveStreamValidator.UpdateValidationObject(enabledValidator);
        }

        public void UpdateArchiveRecordingTempIsActiveValidator()
        {
            // The recording-temp on/off flag feeds this check. The recording-temp values
            // themselves are checked separately by _archiveRecTempValidator.
            var isArcRecTempActive = _channelArchiveSettings.IsArcRecTempActive;
            var arcRecTempIsActiveTypeValidator =
                new ArchiveRecTempIsActiveTypeMultiChannelValidator(_channelArchiveSettings);
            var enabledValidator = new EnabledFeatureSettings(isArcRecTempActive, _basicCameraSettingsVm,
                arcRecTempIsActiveTypeValidator);

            _archiveRecordingTempIsActiveValidator.UpdateValidationObject(enabledValidator);
        }

        public void UpdateArchiveRecTempValidator()
        {
            _archiveRecTempValidator.UpdateValidationObject();
        }

        /// <summary>
        /// Each handler below copies the reported result into its property, whose setter goes
        /// through NotifyPropertySet.
        /// </summary>
        private void IsUseArchiveValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            IsUseArchiveValidationResult = validationResult;
        }

        private void ArchiveModeValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ArchiveModeValidationResult = validationResult;
        }

        private void ArchiveStreamTypeValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ArchiveStreamTypeValidationResult = validationResult;
        }

        private void ArchiveSoundRecValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ArchiveSoundRecValidationResult = validationResult;
        }

        private void AllowChangeArchiveStreamValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            AllowChangeArchiveStreamValidationResult = validationResult;
        }

        private void ArchiveRecordingTempIsActiveValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ArchiveRecordingTempIsActiveValidationResult = validationResult;
        }

        private void ArchiveRecTempValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ArchiveRecTempValidationResult = validationResult;
            // This is the only handler that raises ValidationResultChanged, and it does so after
            // storing the result so listeners read the new value.
            ValidationResultChanged?.Invoke();
        }

        private void ThinningValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ThinningValidationResult = validationResult;
        }

        private void ManualScheduleValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            ManualScheduleValidationResult = validationResult;
        }

        private void ServerArchiveSettingsAvailabilityOnValidationStatusChanged(ValidationResult validationResult)
        {
            ServerArchiveSettingsAvailabilityValidationResult = validationResult;
        }

        /// <summary>
        /// Every validator is created once in the constructor and kept. The
        /// ApplyingChannelsCountValidator instances receive a new validation object on each Update
        /// call.
        /// </summary>
        private readonly ArchiveModeValidator _archiveModeValidator;
        private readonly ApplyingChannelsCountValidator _isUseArchiveValidator;
        private readonly ThinningSettingsValidator _thinningValidator;
        private readonly ApplyingChannelsCountValidator _archiveRecordingTempIsActiveValidator;
        private readonly ApplyingChannelsCountValidator _archiveStreamTypeValidator;
        private readonly ApplyingChannelsCountValidator _allowChangeArchiveStreamValidator;
        private readonly ApplyingChannelsCountValidator _archiveSoundRecValidator;
        private readonly ArchiveRecTempValidator _archiveRecTempValidator;
        private readonly ApplyingChannelsCountValidator _manualScheduleValidator;
        private readonly ServerArchiveSettingsAvailabilityValidator _serverArchiveSettingsAvailabilityValidator;
        /// <summary>
        /// Shared settings object that the Update methods read their flags from and pass to each
        /// new multi-channel validator.
        /// </summary>
        private readonly IChannelArchiveSettings _channelArchiveSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
    }
}
