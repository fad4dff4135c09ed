namespace Localization.Strings.GUI.Tracker
{
    /// <summary>
    /// Generated accessors for the "GUI.Tracker.MainWindowPC" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class MainWindowPC
    {
        public static string HourLabel => LocalizationManager.Instance.Translate("GUI.Tracker.MainWindowPC.HourLabel");
    }
}
