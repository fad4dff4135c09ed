namespace Localization.Strings.Configurator.CamDiscovery
{
    /// <summary>
    /// Generated accessors for the "Configurator.CamDiscovery.DeviceExploringResult" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class DeviceExploringResult
    {
        public static string AltStreamDescription => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.AltStreamDescription");
        public static string FramesPerSecond => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.FramesPerSecond");
        public static string MainStreamDescription => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.MainStreamDescription");
        public static string OneChannelCreated => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.OneChannelCreated");
        public static string OneStreamFromCamera => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.OneStreamFromCamera");
        public static string SeveralChannelsCreated => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.SeveralChannelsCreated");
        public static string StreamSettingsFormat => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.StreamSettingsFormat");
        public static string TwoStreamsFromCamera => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.DeviceExploringResult.TwoStreamsFromCamera");
    }
}
