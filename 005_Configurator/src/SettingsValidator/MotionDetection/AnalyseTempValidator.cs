/*
 * Checks the analysis setting of motion detection and reports it as one result. With one channel,
 * an unset or zero AnalyzeTemp is an Error. With a group, it reports how many channels the edit
 * touches, or an Error when the value is zero or negative; that Error also raises
 * AreSettingsIncorrect.
 */
using Configurator.SettingsValidator;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class AnalyseTempValidator : GUISDK.Validators.Validator
    {
        private readonly bool _isGroupSettings;

        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;
        public bool AreSettingsIncorrect { get; protected set; } = false;

        public AnalyseTempValidator(IChannelMotionDetectionSettings channelMotionDetectionSettings, bool isGroupSettings)
        {
            _isGroupSettings = isGroupSettings;
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
        }

        protected override ValidationResult GetValidationResult()
        {
            // Reset on every run so a flag from an earlier failed group check does not stay set;
            // only the group path sets it again.
            AreSettingsIncorrect = false;

            if (!_isGroupSettings)
            {
                if (_channelMotionDetectionSettings.AnalyzeTemp == null || 
                    (int)_channelMotionDetectionSettings.AnalyzeTemp == 0)
                    return new ValidationResult(ValidationStatus.Error, ChannelTab.AnalyseTempIsNotSet);

                return new ValidationResult(ValidationStatus.Valid, string.Empty);
            }

            // For a group, a null AnalyzeTemp is accepted as Valid, unlike the single-channel
            // case.
            if (_channelMotionDetectionSettings.AnalyzeTemp == null)
                return new ValidationResult(ValidationStatus.Valid, string.Empty);

            // The optimized and only-I-frames options are checked before the value itself. With
            // either one true, a zero AnalyzeTemp still gives a count, not an Error.
            if (_channelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive == true)
            {
                int countUseOptimizedSetting =
                    _channelMotionDetectionSettings.GetCountOfChannelsWithUsingOptimizedAnalyzeTemp();
                return new ApplyingMultiChannelsValidationResult(countUseOptimizedSetting);
            }

            if (_channelMotionDetectionSettings.IsUsingOnlyIFrameActive == true)
            {
                int countUseOptimizedSetting =
                    _channelMotionDetectionSettings.GetCountOfChannelsWithUsingOptimizedAnalyzeTemp();
                return new ApplyingMultiChannelsValidationResult(countUseOptimizedSetting);
            }

            if ((int) _channelMotionDetectionSettings.AnalyzeTemp <= 0)
            {
                AreSettingsIncorrect = true;
                return new ValidationResult(ValidationStatus.Error, ChannelTab.AnalyseTempIsNotSet);
            }

            return new ApplyingMultiChannelsValidationResult(
                _channelMotionDetectionSettings.GetCountOfChannelsWithAnalyseTempIsActive());
        }
    }
}
