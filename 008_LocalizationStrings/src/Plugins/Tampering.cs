namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.Tampering" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Tampering
    {
        public static string TamperingDetectedMessage => LocalizationManager.Instance.Translate("Plugins.Tampering.TamperingDetectedMessage");
        public static string TamperingNotDetectedMessage => LocalizationManager.Instance.Translate("Plugins.Tampering.TamperingNotDetectedMessage");
        public static string TamperingPluginName => LocalizationManager.Instance.Translate("Plugins.Tampering.TamperingPluginName");
    }
}
