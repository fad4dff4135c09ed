namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.Plugin" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Plugin
    {
        public static string Name => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Plugin.Name");
        public static string AutomarshalPluginName => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Plugin.AutomarshalPluginName");
        public static string CalvaraPluginName => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Plugin.CalvaraPluginName");
    }
}
