namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.AbandonedObjectDetector" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class AbandonedObjectDetector
    {
        public static string PluginName => LocalizationManager.Instance.Translate("Plugins.AbandonedObjectDetector.PluginName");
    }
}
