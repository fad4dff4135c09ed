namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ServerSettingsEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ServerSettingsEditor
    {
        public static string DatabaseOnNetworkDriveWarning => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DatabaseOnNetworkDriveWarning");
        public static string DriveConfFilesBlockedOrCorrupted => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesBlockedOrCorrupted");
        public static string DriveConfFilesNotExists => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesNotExists");
        public static string DriveConfFilesNotMatch => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesNotMatch");
        public static string DriveNotExists => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveNotExists");
        public static string DublicateDriveId => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DublicateDriveId");
        public static string DublicateDriveName => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DublicateDriveName");
        public static string NotActualConfiguration => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NotActualConfiguration");
        public static string NotChosen => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NotChosen");
        public static string ServerIsUnblocked => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerIsUnblocked");
        public static string ServerUnavailable => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerUnavailable");
        public static string UnblockServerFailed => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UnblockServerFailed");
        public static string UnblockServerRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UnblockServerRequest");

        public static class ArchiveOptionsExpander
        {
            public static string ArchiveAndDb => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.ArchiveAndDb");
            public static string ArchiveOnly => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.ArchiveOnly");
            public static string DbOnly => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.DbOnly");
            public static string Duplicate => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.Duplicate");
            public static string Emergency => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.Emergency");
            public static string EmergencyAndDb => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.EmergencyAndDb");
            public static string NotUsed => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchiveOptionsExpander.NotUsed");
        }

        public static class WatchdogSettings
        {
            public static string Error => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WatchdogSettings.Error");
            public static string From1To255 => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WatchdogSettings.From1To255");
            public static string NotConnected => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WatchdogSettings.NotConnected");
            public static string OK => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WatchdogSettings.OK");
            public static string RestartQuestion => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WatchdogSettings.RestartQuestion");
        }
    }
}
