namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.Tampering" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Tampering
    {
        public static string TamperingPluginName => LocalizationManager.Instance.Translate("Plugins.Tampering.TamperingPluginName");
    }
}
