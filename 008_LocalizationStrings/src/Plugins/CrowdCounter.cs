namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.CrowdCounter" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CrowdCounter
    {
        public static string AlertMessage => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.AlertMessage");
        public static string CalmMessage => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.CalmMessage");
        public static string CrowdCounterPluginName => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.CrowdCounterPluginName");
        public static string NoticeMessage => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.NoticeMessage");
        public static string ShowZonesMenuItem => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.ShowZonesMenuItem");
    }
}
