/*
 * Validates the selected device type item. No item, or an item of type None, is an error; a
 * recorder item gives a warning; every other item type passes with an empty information message.
 */
using Configurator.TabCameras.TabConnection;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    internal class DeviceTypeValidator : ObjectValidator<ComboboxDeviceItem>
    {
        protected override ValidationResult GetValidationResult()
        {
            if (ObjectToValidate == null || ObjectToValidate.ItemType == DeviceItemType.None)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ChannelSettingsEditor.TypeNotSelected);
            }

            // Reached only with a non-null item, since the first check returns for null.
            if (ObjectToValidate.ItemType == DeviceItemType.Recorder)
            {
                return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ChannelSettingsEditor.DeviceRecorderModeIsOn);
            }

            return new ValidationResult(ValidationStatus.Information, string.Empty);
        }
    }
}
