/*
 * Validates the alternative-stream switch, a nullable bool where null gives the empty result. In
 * group mode it reports how many channels the value affects, using the alt-stream-active count
 * from the connection settings. For a single channel it warns only when the stream is turned off
 * for a device type that the device info provider says supports it.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    class AltStreamSettingsValidator : ObjectValidator<bool?>
    {
        private readonly IDeviceInfoProvider _channelDeviceInfoProvider;
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public AltStreamSettingsValidator(IDeviceInfoProvider channelDeviceInfoProvider, IChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelDeviceInfoProvider = channelDeviceInfoProvider;
            _channelConnectionSettings = channelConnectionSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;
        }

        protected override ValidationResult GetValidationResult()
        {
            // Null means no value has been chosen, so no further check is made.
            if (!ObjectToValidate.HasValue)
            {
                return GetEmptyValidationResult();
            }

            if (_basicCameraSettingsVm.IsGroupSettings)
            {
                // The channels already hold the new value here: turning the stream off touches
                // every channel, and turning it on touches the channels that now have it (those
                // whose connection supports it).
                int countOfChannelsWithAltStreamIsActive = _channelConnectionSettings.GetCountOfChannelsWithAltStreamIsActive();

                if (ObjectToValidate.Value == false)
                {
                    // Example: 12 channels, 9 of them with the alternative stream active, and the
                    // value false reports 12 - 9 = 3; the value true would report 9.
                    return new ApplyingMultiChannelsValidationResult(_channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount() - countOfChannelsWithAltStreamIsActive);
                }

                return new ApplyingMultiChannelsValidationResult(countOfChannelsWithAltStreamIsActive);
            }

            // Turning the stream on for one channel never warns.
            if (ObjectToValidate.Value)
            {
                return GetEmptyValidationResult();
            }

            // The device type id is read from the general settings and decides whether switching
            // the stream off deserves a warning.
            var devTypeGuid = _channelConnectionSettings.ChannelGeneralSettings.DevTypeId;

            if (_channelDeviceInfoProvider.AlternativeStreamIsSupported(devTypeGuid))
            {
                return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ConnectionTab.AltStreamIsOffError);
            }

            return GetEmptyValidationResult();
        }
    }
}
