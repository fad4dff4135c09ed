namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.WindowPluginSettings" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class WindowPluginSettings
    {
        public static string DoYouWantSave => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.DoYouWantSave");
        public static string MaxSize => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.MaxSize");
        public static string MinSize => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.MinSize");
        public static string NoKey => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.NoKey");
        public static string NoKeyMessage1 => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.NoKeyMessage1");
        public static string NoKeyMessage2 => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.NoKeyMessage2");
        public static string ObligatorySettingsNotSet => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.ObligatorySettingsNotSet");
        public static string PlateSizesSettings => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.PlateSizesSettings");
        public static string RecognitionZones => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.RecognitionZones");
        public static string TitlemaxSize => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.TitlemaxSize");
        public static string TitleMinSize => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.TitleMinSize");
        public static string TitleZones => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.TitleZones");
        public static string Version => LocalizationManager.Instance.Translate("AutoVPRSPlugin.WindowPluginSettings.Version");
    }
}
