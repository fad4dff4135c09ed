namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.DayActiveIntervalSelector" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class DayActiveIntervalSelector
    {
        public static string Friday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Friday");
        public static string Monday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Monday");
        public static string Saturday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Saturday");
        public static string Sunday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Sunday");
        public static string Thursday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Thursday");
        public static string Tuesday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Tuesday");
        public static string Wednesday => LocalizationManager.Instance.Translate("GUI.DayActiveIntervalSelector.Wednesday");
    }
}
