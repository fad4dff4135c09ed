namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "StatusInfo" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class StatusInfo
    {
        public static class MainWindow
        {
            public static string LicenseNotInstalled => LocalizationManager.Instance.Translate("StatusInfo.MainWindow.LicenseNotInstalled");
        }
    }
}
