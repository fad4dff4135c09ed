namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.PlateSizeWindow" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PlateSizeWindow
    {
        public static string PlateSize => LocalizationManager.Instance.Translate("AutoVPRSPlugin.PlateSizeWindow.PlateSize");
        public static string TbSizeWindow => LocalizationManager.Instance.Translate("AutoVPRSPlugin.PlateSizeWindow.TbSizeWindow");
    }
}
