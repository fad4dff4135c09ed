namespace Localization.Strings.Configurator.CamDiscovery
{
    /// <summary>
    /// Generated accessors for the "Configurator.CamDiscovery.CamDiscoveryViewer" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CamDiscoveryViewer
    {
        public static string AnotherSubnetMessageBody => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.CamDiscoveryViewer.AnotherSubnetMessageBody");
        public static string AnotherSubnetMessageTitle => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.CamDiscoveryViewer.AnotherSubnetMessageTitle");
        public static string UnknownBrandAndModel => LocalizationManager.Instance.Translate("Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel");
    }
}
