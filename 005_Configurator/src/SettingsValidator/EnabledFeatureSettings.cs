/*
 * Bundles what ApplyingChannelsCountValidator needs for one feature: the counting validator, the
 * edited value, and whether the view model is editing a group of channels.
 */
namespace Configurator.SettingsValidator
{
    internal class EnabledFeatureSettings
    {
        public IMultiChannelValidator MultiChannelValidator { get; }

        /// <summary>
        /// Null makes ApplyingChannelsCountValidator return its empty result.
        /// </summary>
        public bool? IsFeatureEnabled { get; }

        public bool IsGroupSettings { get; }

        public EnabledFeatureSettings(bool? isFeatureEnabled,
            Configurator.TabCameras.BasicCameraSettingsVm basicCameraSettingsVm,
            IMultiChannelValidator multiChannelValidator)
        {
            IsGroupSettings = basicCameraSettingsVm.IsGroupSettings;
            IsFeatureEnabled = isFeatureEnabled;
            MultiChannelValidator = multiChannelValidator;
        }
    }
}
