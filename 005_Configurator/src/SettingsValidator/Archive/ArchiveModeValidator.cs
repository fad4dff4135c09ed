/*
 * Checks a channel's archive mode against motion detection and gives Ok, or Attention when
 * recording relies on a motion detector that is off. For group settings it instead reports how
 * many channels the change applies to.
 */
using Gardalor.Config;
using Configurator;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;

namespace Configurator.SettingsValidator.Archive
{
	internal class ArchiveModeValidator : Validator
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;
		private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

		public ArchiveModeValidator(IChannelArchiveSettings channelArchiveSettings, BasicCameraSettingsVm basicCameraSettingsVm)
		{
			_channelArchiveSettings = channelArchiveSettings;
			_basicCameraSettingsVm = basicCameraSettingsVm;
		}

		protected override ValidationResult GetValidationResult()
		{
			var archiveSettings = _channelArchiveSettings;

			if (_basicCameraSettingsVm.IsGroupSettings)
			{
				// For an int-backed enum GetHashCode equals the underlying value, so this tests
				// for the member numbered 0, which gives Ok with nothing to apply.
				if (archiveSettings.ArchiveMode.GetHashCode() == 0)
				{
					return new ValidationResult(ValidationStatus.Ok, string.Empty);
				}

				return new ApplyingMultiChannelsValidationResult(archiveSettings.GetCountOfChannelsWithArchiveIsActive());
			}

			//для обычных камер
			if (_basicCameraSettingsVm.MotionDetectorIsActive == true)
			{
				// With the detector on (true, not null), every mode is accepted.
				return new ValidationResult(ValidationStatus.Ok, string.Empty);
			}

			var archiveMode = archiveSettings.ArchiveMode;

			if (archiveMode == ChannelArchiveModes.AlwaysOn || archiveMode == ChannelArchiveModes.Manual)
			{
				return new ValidationResult(ValidationStatus.Ok, string.Empty);
			}
			else if (archiveMode == ChannelArchiveModes.MdOn)
			{
				// MdOn records on motion, but the detector is not on here.
				return new ValidationResult(ValidationStatus.Attention, Localization.Strings.Configurator.ChannelSettingsEditor.AttentionMdNotEnabledButRecordIsOn);
			}

			var archiveSheduleWeekIntervals = archiveSettings.ArchiveSheduleWeekIntervals;

			// Any other mode is judged by its weekly schedule: only intervals that record by
			// detection raise the Attention, and a null schedule is Ok.
			if (archiveSheduleWeekIntervals != null && archiveSheduleWeekIntervals.AnyIntervalsByDetection)
			{
				return new ValidationResult(ValidationStatus.Attention, Localization.Strings.Configurator.ChannelSettingsEditor.AttentionMdNotEnabledButRecordIsOn);
			}
			return new ValidationResult(ValidationStatus.Ok, string.Empty);
		}
	}
}
