namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.ExportControlMain" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ExportControlMain
    {
        public static string BStartExport => LocalizationManager.Instance.Translate("AutoVPRSPlugin.ExportControlMain.BStartExport");
        public static string ErrorMsg => LocalizationManager.Instance.Translate("AutoVPRSPlugin.ExportControlMain.ErrorMsg");
        public static string ExportType => LocalizationManager.Instance.Translate("AutoVPRSPlugin.ExportControlMain.ExportType");
        public static string Sheet => LocalizationManager.Instance.Translate("AutoVPRSPlugin.ExportControlMain.Sheet");
    }
}
