/*
 * Picks the hint shown for the analysis mode chosen in the motion-detection editor. The mode comes
 * from AnalyseTempIsActiveValidationSettings, and GetValidationResult dispatches on it. Each
 * branch works differently for one channel and for a group; which case applies is fixed at
 * construction from the view model. For one channel the result is a warning, Valid or empty; for a
 * group it reports, through ApplyingMultiChannelsValidationResult, how many channels the change
 * applies to. Unknown, a null settings object or an unlisted value gives the empty result.
 */
using Gardalor;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;
using ValidationResult = GUISDK.Validators.ValidationResult;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class AnalyseTempIsActiveValidator : ObjectValidator<AnalyseTempIsActiveValidationSettings>
    {
        /// <summary>
        /// Read once in the constructor, so switching between single and group editing later needs
        /// a new validator.
        /// </summary>
        private readonly bool _isGroupSettings;


        public AnalyseTempIsActiveValidator(TabCameras.BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _isGroupSettings = basicCameraSettingsVm.IsGroupSettings;
        }


        protected override ValidationResult GetValidationResult()
        {
            if (ObjectToValidate == null)
                return ValidationResult.Empty;

            switch (ObjectToValidate.SelectedDetectingType)
            {
                case AnalyseTempIsActiveValidationSettings.DetectingType.Unknown:
                    return ValidationResult.Empty;
                case AnalyseTempIsActiveValidationSettings.DetectingType.Optimized:
                    return GetOptimizedValidationResult();
                case AnalyseTempIsActiveValidationSettings.DetectingType.IframesOnly:
                    return GetIFramesOnlyValidationResult();
                case AnalyseTempIsActiveValidationSettings.DetectingType.Fixed:
                    return GetFixedValidationResult();
                default:
                    return ValidationResult.Empty;
            }
        }

        private ValidationResult GetOptimizedValidationResult()
        {
            if (ObjectToValidate.ChannelMotionDetectionSettings == null)
                return ValidationResult.Empty;

            // For one channel, the stream chosen for analysis is compared with its own format:
            // Main with MainStreamFormat, Alt with AltStreamFormat.
            if (!_isGroupSettings)
            {
                IChannelMotionDetectionSettings motionDetectionSettings =
                    ObjectToValidate.ChannelMotionDetectionSettings;
                bool isMainStreamH265 = motionDetectionSettings.ChannelGeneralSettings.MainStreamFormat ==
                                        VideoStreamFormats.Hevc;
                bool isAltStreamH265 = motionDetectionSettings.ChannelGeneralSettings.AltStreamFormat == VideoStreamFormats.Hevc;

                // && binds tighter than ||, so each stream type is paired only with its own format
                // check.
                bool isSelectedStreamForDetectingOptimizedByIFrame = motionDetectionSettings.AnalyseStreamType == StreamTypes.Main && isMainStreamH265 ||
                                                                     motionDetectionSettings.AnalyseStreamType == StreamTypes.Alt && isAltStreamH265;


                bool isMainStreamH264 = motionDetectionSettings.ChannelGeneralSettings.MainStreamFormat ==
                                        VideoStreamFormats.H264;
                bool isAltStreamH264 = motionDetectionSettings.ChannelGeneralSettings.AltStreamFormat == VideoStreamFormats.H264;

                bool isSelectedH264StreamForDetectingOptimizedByIFrame = motionDetectionSettings.AnalyseStreamType == StreamTypes.Main && isMainStreamH264 ||
                                                                         motionDetectionSettings.AnalyseStreamType == StreamTypes.Alt && isAltStreamH264;

                // Warns to use only I-frames when that option is false or null and the analysed
                // stream is HEVC or H.264. For example, analysing Main with an HEVC main stream
                // and the option off gives the warning.
                if (motionDetectionSettings.IsUsingOnlyIFrameActive != true &&
                    (isSelectedStreamForDetectingOptimizedByIFrame ||
                     isSelectedH264StreamForDetectingOptimizedByIFrame))
                {
                    return new ValidationResult(ValidationStatus.Warning, ChannelTab.UseOnlyIFramesHelp);
                }

                return new ValidationResult(ValidationStatus.Valid, string.Empty);
            }

            // For a group, the count comes from the optimized-analysis counter and is shown as a
            // warning.
            var countOfChannelsWithUseOnlyIFrame =
                ObjectToValidate.ChannelMotionDetectionSettings.GetCountOfChannelsWithUsingOptimizedAnalyzeTemp();
            return new ApplyingMultiChannelsValidationResult(countOfChannelsWithUseOnlyIFrame);
        }

        private ValidationResult GetIFramesOnlyValidationResult()
        {
            // A single channel gets no hint in this mode. A group gets a count only when the
            // only-I-frames option is true for it.
            if (!_isGroupSettings)
                return GetEmptyValidationResult();

            IChannelMotionDetectionSettings motionDetectionSettings =
                ObjectToValidate?.ChannelMotionDetectionSettings;
            if (motionDetectionSettings == null || motionDetectionSettings.IsUsingOnlyIFrameActive != true)
            {
                return ValidationResult.Empty;
            }

            int countOfChannelsWithUseOnlyIFrame =
                motionDetectionSettings.GetCountOfChannelsWithUsingOnlyIFrameIsActive();
            return new ApplyingMultiChannelsValidationResult(countOfChannelsWithUseOnlyIFrame);
        }

        private ValidationResult GetFixedValidationResult()
        {
            // For one channel, Fixed always warns that server CPU use can rise. For a group, it
            // reports how many channels have analysis active.
            if (!_isGroupSettings)
                return new ValidationResult(ValidationStatus.Warning, ChannelsGroupEditor.CanIncreaseServerCpu);

            // ObjectToValidate itself was null-checked in GetValidationResult before the dispatch.
            if (ObjectToValidate.ChannelMotionDetectionSettings == null)
                return GetEmptyValidationResult();

            return new ApplyingMultiChannelsValidationResult(
                ObjectToValidate.ChannelMotionDetectionSettings.GetCountOfChannelsWithUsingAnalyzeTempIsActive());
        }
    }
}
