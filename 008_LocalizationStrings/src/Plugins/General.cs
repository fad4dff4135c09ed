namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the strings that stand directly under "Plugins" (shared by the neural plug-ins): their keys
    /// keep that path, the class takes a name of its own because Plugins is the namespace.
    /// </summary>
    public static class General
    {
        public static string NeuroLibFull => LocalizationManager.Instance.Translate("Plugins.NeuroLibFull");
        public static string TFMemoryOverflow => LocalizationManager.Instance.Translate("Plugins.TFMemoryOverflow");
    }
}
