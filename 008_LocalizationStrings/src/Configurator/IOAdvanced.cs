namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.IOAdvanced" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class IOAdvanced
    {
        public static string InputActivated => LocalizationManager.Instance.Translate("Configurator.IOAdvanced.InputActivated");
        public static string InputDeactivated => LocalizationManager.Instance.Translate("Configurator.IOAdvanced.InputDeactivated");
    }
}
