namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.SmokeFireDetector" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SmokeFireDetector
    {
        public static string FireAlarmEventId => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.FireAlarmEventId");
        public static string FireEventName => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.FireEventName");
        public static string FireVisualisatorEventId => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.FireVisualisatorEventId");
        public static string PluginName => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.PluginName");
        public static string PossibleFireEventName => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.PossibleFireEventName");
        public static string PossibleSmokeEventName => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.PossibleSmokeEventName");
        public static string ShowFireEvents => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.ShowFireEvents");
        public static string ShowSmokeEvents => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.ShowSmokeEvents");
        public static string SmokeAlarmEventId => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.SmokeAlarmEventId");
        public static string SmokeEventName => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.SmokeEventName");
        public static string SmokeVisualisatorEventId => LocalizationManager.Instance.Translate("Plugins.SmokeFireDetector.SmokeVisualisatorEventId");
    }
}
