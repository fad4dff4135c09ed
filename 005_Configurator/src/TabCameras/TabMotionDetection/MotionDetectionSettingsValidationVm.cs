/*
 * Gathers the motion-detection validators for a camera or camera group and publishes each one's
 * latest result as a bindable property. Each of the six validators raises ValidationStatusChanged,
 * and a matching handler stores the result in its property. The Update methods rebuild the
 * validators' inputs from the current settings and call one another in a chain.
 * UpdateMotionDetectorSettingsValidator refreshes device detection, then start/end events and
 * analysed stream, then detect frequency, and finally analyse-temp, so that one call refreshes all
 * six. Only the analyse-temp result reaches IValidationResultProvider consumers.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.MotionDetection;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabMotionDetection
{
    internal class MotionDetectionSettingsValidationVm : BaseViewModel, IValidationResultProvider
    {
        private readonly ApplyingChannelsCountValidator _deviceMotionDetectorValidator;
        private readonly ApplyingChannelsCountValidator _motionDetectorValidator;
        private readonly ApplyingChannelsCountValidator _motionStartEndValidator;
        private readonly ApplyingChannelsCountValidator _analyseStreamTypeValidator;
        private readonly AnalyseTempValidator _analyseTempValidator;
        private readonly AnalyseTempIsActiveValidator _isAnalyseTempActiveValidator;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;

        /// <summary>
        /// Raised only when the analyse-temp result changes; changes in the other five results do
        /// not raise it.
        /// </summary>
        public event Action ValidationResultChanged;

        public MotionDetectionSettingsValidationVm(IChannelMotionDetectionSettings channelMotionDetectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;

            // The detect-frequency check is built from the camera view model. The analyse-temp
            // validator, by contrast, gets the channel settings and the IsGroupSettings flag, and
            // both are fixed at construction.
            _isAnalyseTempActiveValidator = new AnalyseTempIsActiveValidator(_basicCameraSettingsVm);
            _isAnalyseTempActiveValidator.ValidationStatusChanged +=
                IsAnalyseTempActiveValidatorOnValidationStatusChanged;

            // The four count validators are identical at construction and differ only in the
            // inputs their Update methods supply later.
            _deviceMotionDetectorValidator = new ApplyingChannelsCountValidator();
            _deviceMotionDetectorValidator.ValidationStatusChanged += DeviceMotionDetectorValidatorOnValidationStatusChanged;

            _motionDetectorValidator = new ApplyingChannelsCountValidator();
            _motionDetectorValidator.ValidationStatusChanged += MotionDetectorValidatorOnValidationStatusChanged;

            _motionStartEndValidator = new ApplyingChannelsCountValidator();
            _motionStartEndValidator.ValidationStatusChanged += MotionStartEndValidatorOnValidationStatusChanged;

            _analyseStreamTypeValidator = new ApplyingChannelsCountValidator();
            _analyseStreamTypeValidator.ValidationStatusChanged += AnalyseStreamTypeValidatorOnValidationStatusChanged;

            _analyseTempValidator = new AnalyseTempValidator(channelMotionDetectionSettings, _basicCameraSettingsVm.IsGroupSettings);
            _analyseTempValidator.ValidationStatusChanged += AnalyseTempValidatorOnValidationStatusChanged;
        }

        /// <summary>
        /// Depends only on the analyse-temp validator, so problems reported by the other validators
        /// do not make this true.
        /// </summary>
        public bool AreSettingsIncorrect
        {
            get { return _analyseTempValidator.AreSettingsIncorrect; }
        }
        public ValidationResult DeviceMotionDetectorValidationResult
        {
            get
            {
                return NotifyPropertyGet(() => DeviceMotionDetectorValidationResult);
            }
            private set
            {
                NotifyPropertySet(() => DeviceMotionDetectorValidationResult, value);
            }
        }
        public ValidationResult MotionDetectorValidationResult
        {
            get { return NotifyPropertyGet(() => MotionDetectorValidationResult); }
            private set { NotifyPropertySet(() => MotionDetectorValidationResult, value); }
        }
        public ValidationResult MotionStartEndValidationResult
        {
            get { return NotifyPropertyGet(() => MotionStartEndValidationResult); }
            private set { NotifyPropertySet(() => MotionStartEndValidationResult, value); }
        }
        public ValidationResult DetectFrequencyValidationResult
        {
            get { return NotifyPropertyGet(() => DetectFrequencyValidationResult); }
            private set { NotifyPropertySet(() => DetectFrequencyValidationResult, value); }
        }
        public ValidationResult AnalyseStreamTypeValidationResult
        {
            get { return NotifyPropertyGet(() => AnalyseStreamTypeValidationResult); }
            private set { NotifyPropertySet(() => AnalyseStreamTypeValidationResult, value); }
        }
        public ValidationResult AnalyseTempValidationResult
        {
            get { return NotifyPropertyGet(() => AnalyseTempValidationResult); }
            private set { NotifyPropertySet(() => AnalyseTempValidationResult, value); }
        }

        /// <summary>
        /// Always a one-item list, so callers see only the analyse-temp result.
        /// </summary>
        public List<ValidationResult> GetValidationResults()
        {
            return new List<ValidationResult> { AnalyseTempValidationResult };
        }

        public void UpdateAnalyseTempValidationObject()
        {
            _analyseTempValidator.UpdateValidationObject();
        }

        /// <summary>
        /// Each flag compares with true, so a null setting counts as false. For example,
        /// IsUsingOnlyIFrameActive = null gives hasCommonSettings = false. Once this validator is
        /// updated, analyse-temp is refreshed too.
        /// </summary>
        public void UpdateDetectFrequencyValidationObject()
        {
            bool hasChannelSettings = _channelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive
                                   == true;

            bool hasCommonSettings = _channelMotionDetectionSettings.IsUsingOnlyIFrameActive
                                   == true;

            bool hasAnalyzeTempIsActive = _channelMotionDetectionSettings.IsAnalyzeTempActive
                                   == true;

            var analyseTempIsActiveValidationSettings = new AnalyseTempIsActiveValidationSettings(
                _channelMotionDetectionSettings,
                hasChannelSettings,
                hasCommonSettings,
                hasAnalyzeTempIsActive);

            _isAnalyseTempActiveValidator.UpdateValidationObject(analyseTempIsActiveValidationSettings);
            UpdateAnalyseTempValidationObject();
        }

        public void UpdateAnalyseStreamTypeValidator()
        {
            var validationObject = new AnalyseStreamTypeMultiChannelValidator(_channelMotionDetectionSettings);

            // enabled is never false here: it is true when a stream type is set and null when none
            // is.
            bool? enabled = true;
            if (!_channelMotionDetectionSettings.AnalyseStreamType.HasValue)
            {
                enabled = null;
            }

            var enabledFeatureSetting = new EnabledFeatureSettings(enabled,
                _basicCameraSettingsVm,
                validationObject);

            _analyseStreamTypeValidator.UpdateValidationObject(enabledFeatureSetting);
            // Refreshing the analysed stream also refreshes detect frequency and analyse-temp,
            // because both depend on it.
            UpdateDetectFrequencyValidationObject();
        }

        public void UpdateMotionStartEndSettingsValidator()
        {
            // Passed on unchanged, so null stays null.
            bool? enabled = _channelMotionDetectionSettings.IsGeneratingMotionStartEndEventsActive;
            var validationObject = new MotionStartEndIsActiveMultiChannelValidator(_channelMotionDetectionSettings);

            var enabledFeatureSetting = new EnabledFeatureSettings(enabled,
                _basicCameraSettingsVm,
                validationObject);

            _motionStartEndValidator.UpdateValidationObject(enabledFeatureSetting);
        }

        public void UpdateMotionDetectorSettingsValidator()
        {
            // Unlike the other checks, the enabled state comes from the camera view model rather
            // than the channel settings.
            bool? enabled = _basicCameraSettingsVm.MotionDetectorIsActive;
            var validationObject = new MotionDetectorIsActiveMultiChannelValidator(_channelMotionDetectionSettings);
            var enabledFeatureSetting = new EnabledFeatureSettings(enabled,
                _basicCameraSettingsVm,
                validationObject);

            _motionDetectorValidator.UpdateValidationObject(enabledFeatureSetting);

            // Continues the chain, so a motion-detector refresh also updates every validator below
            // it.
            UpdateDeviceMotionDetectorSettingsValidator();
        }

        public void UpdateDeviceMotionDetectorSettingsValidator()
        {
            bool? enabled = _channelMotionDetectionSettings.IsDeviceMotionDetectorActive;
            var validationObject = new DeviceMotionDetectorIsActiveMultiChannelValidator(_channelMotionDetectionSettings);
            var enabledFeatureSetting = new EnabledFeatureSettings(enabled,
                _basicCameraSettingsVm,
                validationObject);

            _deviceMotionDetectorValidator.UpdateValidationObject(enabledFeatureSetting);

            // Start/end events run before the stream check, which in turn reaches detect frequency
            // and analyse-temp.
            UpdateMotionStartEndSettingsValidator();
            UpdateAnalyseStreamTypeValidator();
        }

        private void AnalyseStreamTypeValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            AnalyseStreamTypeValidationResult = validationResult;
        }

        private void MotionStartEndValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            MotionStartEndValidationResult = validationResult;
        }

        private void MotionDetectorValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            MotionDetectorValidationResult = validationResult;
        }
        
        private void AnalyseTempValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            AnalyseTempValidationResult = validationResult;
            // Stores the result before notifying, so subscribers that call GetValidationResults
            // see the new value.
            ValidationResultChanged?.Invoke();
        }

        private void DeviceMotionDetectorValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            DeviceMotionDetectorValidationResult = validationResult;
        }

        private void IsAnalyseTempActiveValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            // The analyse-temp-active validator feeds the detect-frequency result, not the
            // analyse-temp one.
            DetectFrequencyValidationResult = validationResult;
        }
    }
    
}
