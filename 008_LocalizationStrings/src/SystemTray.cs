namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "SystemTray" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SystemTray
    {
        public static string ToolTipHint => LocalizationManager.Instance.Translate("SystemTray.ToolTipHint");
    }
}
