namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.AutomarshalPluginSettings" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class AutomarshalPluginSettings
    {
        public static string MaxPlateHeight => LocalizationManager.Instance.Translate("AutoVPRSPlugin.AutomarshalPluginSettings.MaxPlateHeight");
        public static string MaxPlateWidth => LocalizationManager.Instance.Translate("AutoVPRSPlugin.AutomarshalPluginSettings.MaxPlateWidth");
        public static string MinPlateHeight => LocalizationManager.Instance.Translate("AutoVPRSPlugin.AutomarshalPluginSettings.MinPlateHeight");
        public static string MinPlateWidth => LocalizationManager.Instance.Translate("AutoVPRSPlugin.AutomarshalPluginSettings.MinPlateWidth");
    }
}
