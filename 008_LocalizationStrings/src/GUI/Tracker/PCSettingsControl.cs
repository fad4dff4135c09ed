namespace Localization.Strings.GUI.Tracker
{
    /// <summary>
    /// Generated accessors for the "GUI.Tracker.PCSettingsControl" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PCSettingsControl
    {
        public static string HideMiscSettings => LocalizationManager.Instance.Translate("GUI.Tracker.PCSettingsControl.HideMiscSettings");
        public static string ShowMiscSettings => LocalizationManager.Instance.Translate("GUI.Tracker.PCSettingsControl.ShowMiscSettings");
    }
}
