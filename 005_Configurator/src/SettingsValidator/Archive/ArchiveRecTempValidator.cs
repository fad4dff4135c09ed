/*
 * Checks the archive rec-temp value in one of two modes, chosen at construction. For a single
 * channel, an unset or zero value is an error. In group mode, an unset value means there is
 * nothing to report, and a set value yields a result carrying a channel count from the archive
 * settings.
 */
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Archive
{
    class ArchiveRecTempValidator : Validator
    {
        private readonly IChannelArchiveSettings _channelArchiveSettings;
        /// <summary>
        /// Fixed for each instance, and decides which of the two branches in GetValidationResult
        /// runs.
        /// </summary>
        private readonly bool _isGroupSetting;

        public ArchiveRecTempValidator(IChannelArchiveSettings channelArchiveSettings, bool isGroupSettings)
        {
            _channelArchiveSettings = channelArchiveSettings;
            _isGroupSetting = isGroupSettings;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (!_isGroupSetting)
            {
                // Null and 0 are treated alike, so any nonzero value passes.
                if (!_channelArchiveSettings.ArcRecTemp.HasValue || _channelArchiveSettings.ArcRecTemp.Value == 0)
                {
                    return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ChannelTab.ArchRecTempIsNotSet);
                }

                return new ValidationResult(ValidationStatus.Information, string.Empty);
            }

            // In group mode null is accepted, unlike the single-channel branch, where it is an
            // error.
            if (!_channelArchiveSettings.ArcRecTemp.HasValue)
            {
                return new ValidationResult(ValidationStatus.Information, string.Empty);
            }

            return new ApplyingMultiChannelsValidationResult(_channelArchiveSettings.GetCountOfChannelsWithRecordSpeedIsActive());
        }
    }
}
