namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "Tracker" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Tracker
    {
        public static class AutoSave
        {
            public static string Time => LocalizationManager.Instance.Translate("Tracker.AutoSave.Time");
            public static string Date => LocalizationManager.Instance.Translate("Tracker.AutoSave.Date");
            public static string In => LocalizationManager.Instance.Translate("Tracker.AutoSave.In");
            public static string Out => LocalizationManager.Instance.Translate("Tracker.AutoSave.Out");
        }

        public static class Plugins
        {
            public static string PCCountingPluginName => LocalizationManager.Instance.Translate("Tracker.Plugins.PCCountingPluginName");
        }
    }
}
