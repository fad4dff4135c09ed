namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.AutoZoom" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class AutoZoom
    {
        public static string AutoZoomPluginName => LocalizationManager.Instance.Translate("Plugins.AutoZoom.AutoZoomPluginName");
    }
}
