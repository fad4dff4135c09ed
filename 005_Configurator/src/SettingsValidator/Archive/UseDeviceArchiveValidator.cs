/*
 * Checks the use-device-archive flag. In group mode the flag's value decides which channels are
 * counted. For a single channel, the result depends on a special recorder licence, on whether the
 * device type supports concurrent storage access, and on whether archiving is active.
 */
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;

namespace Configurator.SettingsValidator.Archive
{
	internal class UseDeviceArchiveValidator : ObjectValidator<bool?>
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;
		private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
		private readonly IDeviceArchiveInfoProvider _deviceInfoProvider;

		public UseDeviceArchiveValidator(IChannelArchiveSettings channelArchiveSettings, BasicCameraSettingsVm basicCameraSettingsVm, IDeviceArchiveInfoProvider deviceInfoProvider)
		{
			_channelArchiveSettings = channelArchiveSettings;
			_basicCameraSettingsVm = basicCameraSettingsVm;
			_deviceInfoProvider = deviceInfoProvider;
		}

		protected override ValidationResult GetValidationResult()
		{
			if (_basicCameraSettingsVm.IsGroupSettings)
			{
				if (!ObjectToValidate.HasValue)
				{
					return ValidationResult.Empty;
				}

				// True counts the channels with device archive active; false counts the rest, so
				// 10 channels with 3 active gives 7.
				int count = ObjectToValidate == true
					? _channelArchiveSettings.DeviceArchiveSettings.GetCountOfChannelsWithDeviceArchiveIsActive()
					: _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount() - _channelArchiveSettings.DeviceArchiveSettings.GetCountOfChannelsWithDeviceArchiveIsActive();

				return new ApplyingMultiChannelsValidationResult(count);
			}

			bool concurrent = _deviceInfoProvider.StorageConcurrentAccessIsSupported(_channelArchiveSettings.ChannelGeneralSettings.DevTypeId);

			// The licence case is checked first, and the message depends on concurrent access
			// support.
			if (_basicCameraSettingsVm.IsSpecialRecorderLicenseActive)
			{
				if (concurrent)
				{
					return new ValidationResult(ValidationStatus.Attention,
						Localization.Strings.Configurator.ChannelSettingsEditor.CannotTurnOffUseDeviceArchive);
				}
				return new ValidationResult(ValidationStatus.Attention,
					Localization.Strings.Configurator.ChannelsGroupEditor.ArchiveIsSpezific);
			}

			if (concurrent)
			{
				return ValidationResult.Empty;
			}

			// Without concurrent access, only an archive that is explicitly off (false) gets the
			// Attention; null or true give an empty result.
			var isActive = _channelArchiveSettings.IsArchiveActive;

			if (isActive == null)
			{
				return ValidationResult.Empty;
			}

			if (isActive.Value)
			{
				return ValidationResult.Empty;
			}

			return new ValidationResult(ValidationStatus.Attention,
				Localization.Strings.Configurator.ChannelsGroupEditor.ArchiveIsSpezificNeedUseMcArchive);
		}
	}
}
