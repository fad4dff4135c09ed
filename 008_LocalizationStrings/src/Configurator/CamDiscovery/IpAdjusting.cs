namespace Localization.Strings.Configurator.CamDiscovery
{
    /// <summary>
    /// Generated accessors for the "Configurator.CamDiscovery.IpAdjusting" strings: each key is the class path and the
    /// property name, looked up on every read.
    /// </summary>
    public static class IpAdjusting
    {
        public static string NoDevicesToAdjust => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.IpAdjusting.NoDevicesToAdjust");
        public static string NoDevicesToAdjustNotify => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.IpAdjusting.NoDevicesToAdjustNotify");
    }
}
