namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.MDZoneEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class MDZoneEditor
    {
        public static string MinimalObjectSizeDialogTitle => LocalizationManager.Instance.Translate("Configurator.MDZoneEditor.MinimalObjectSizeDialogTitle");
        public static string Zone => LocalizationManager.Instance.Translate("Configurator.MDZoneEditor.Zone");
    }
}
