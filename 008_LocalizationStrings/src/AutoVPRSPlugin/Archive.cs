namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.Archive" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Archive
    {
        public static string CarPlateText => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Archive.CarPlateText");
        public static string Direction => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Archive.Direction");
        public static string Groups => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Archive.Groups");
        public static string Lfp => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Archive.Lfp");
    }
}
