namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ArchiveDriveDataSource" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ArchiveDriveDataSource
    {
        public static string DriveTypeLocal => LocalizationManager.Instance.Translate("Configurator.ArchiveDriveDataSource.DriveTypeLocal");
        public static string DriveTypeNetwork => LocalizationManager.Instance.Translate("Configurator.ArchiveDriveDataSource.DriveTypeNetwork");
        public static string DriveTypeUnknown => LocalizationManager.Instance.Translate("Configurator.ArchiveDriveDataSource.DriveTypeUnknown");
        public static string NetworkDriveChosenWarning => LocalizationManager.Instance.Translate("Configurator.ArchiveDriveDataSource.NetworkDriveChosenWarning");
    }
}
