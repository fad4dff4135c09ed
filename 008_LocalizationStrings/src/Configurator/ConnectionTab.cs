namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ConnectionTab" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ConnectionTab
    {
        public static string AltStreamIsOffError => LocalizationManager.Instance.Translate("Configurator.ConnectionTab.AltStreamIsOffError");
        public static string ForDoorphoneIsStatus => LocalizationManager.Instance.Translate("Configurator.ConnectionTab.ForDoorphoneIsStatus");
        public static string LicenceCountExceeded => LocalizationManager.Instance.Translate("Configurator.ConnectionTab.LicenceCountExceeded");
        public static string ReservingServerError => LocalizationManager.Instance.Translate("Configurator.ConnectionTab.ReservingServerError");
    }
}
