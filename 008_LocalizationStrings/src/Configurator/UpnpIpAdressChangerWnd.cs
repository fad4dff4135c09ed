namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.UpnpIpAdressChangerWnd" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class UpnpIpAdressChangerWnd
    {
        public static string IPAdressGettingError => LocalizationManager.Instance.Translate("Configurator.UpnpIpAdressChangerWnd.IPAdressGettingError");
        public static string NetworkSettingsChanged => LocalizationManager.Instance.Translate("Configurator.UpnpIpAdressChangerWnd.NetworkSettingsChanged");
        public static string NetworkSettingsChangeError => LocalizationManager.Instance.Translate("Configurator.UpnpIpAdressChangerWnd.NetworkSettingsChangeError");
        public static string WrongGatewayEntered => LocalizationManager.Instance.Translate("Configurator.UpnpIpAdressChangerWnd.WrongGatewayEntered");
        public static string WrongIpAdressEntered => LocalizationManager.Instance.Translate("Configurator.UpnpIpAdressChangerWnd.WrongIpAdressEntered");
        public static string WrongMaskEntered => LocalizationManager.Instance.Translate("Configurator.UpnpIpAdressChangerWnd.WrongMaskEntered");
    }
}
