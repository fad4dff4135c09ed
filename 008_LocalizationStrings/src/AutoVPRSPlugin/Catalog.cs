namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.Catalog" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Catalog
    {
        public static string ImportFile => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Catalog.ImportFile");
    }
}
