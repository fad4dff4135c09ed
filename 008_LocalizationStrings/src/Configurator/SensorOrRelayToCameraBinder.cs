namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.SensorOrRelayToCameraBinder" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SensorOrRelayToCameraBinder
    {
        public static string AlarmInputNumber => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.AlarmInputNumber");
        public static string AlarmOutputNumber => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.AlarmOutputNumber");
        public static string BindingRelayToChannel => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.BindingRelayToChannel");
        public static string BindingSensorToChannel => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.BindingSensorToChannel");
        public static string CantBindRelayWithFolder => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.CantBindRelayWithFolder");
        public static string CantBindSensorWithFolder => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.CantBindSensorWithFolder");
        public static string ChannelNotFoundErrorCaption => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.ChannelNotFoundErrorCaption");
        public static string NewRelay => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.NewRelay");
        public static string NewSensor => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.NewSensor");
        public static string RelayChannelNotFoundErrorText => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.RelayChannelNotFoundErrorText");
        public static string RelayChannelToBind => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.RelayChannelToBind");
        public static string SensorChannelNotFoundErrorText => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.SensorChannelNotFoundErrorText");
        public static string SensorChannelToBind => LocalizationManager.Instance.Translate("Configurator.SensorOrRelayToCameraBinder.SensorChannelToBind");
    }
}
