namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.ActivityMonitoring" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ActivityMonitoring
    {
        public static string PluginName => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.PluginName");
        public static string XLSRepActEnd => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.XLSRepActEnd");
        public static string XLSRepActStart => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.XLSRepActStart");
        public static string XLSRepActTime => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.XLSRepActTime");
        public static string XLSRepHead => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.XLSRepHead");
        public static string XLSRepTotal => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.XLSRepTotal");
        public static string XLSRepWSTitle => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.XLSRepWSTitle");
    }
}
