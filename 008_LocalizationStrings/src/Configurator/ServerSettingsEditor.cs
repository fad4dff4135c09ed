namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ServerSettingsEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ServerSettingsEditor
    {
        public static string ApplyConfigFailed => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ApplyConfigFailed");
        public static string ApplyIpNetworkSettings => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ApplyIpNetworkSettings");
        public static string ApplyServerSettingsRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ApplyServerSettingsRequest");
        public static string ArchivingLogsProcess => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ArchivingLogsProcess");
        public static string CheckLogicDriveAppendToArchiveAction => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveAppendToArchiveAction");
        public static string CheckLogicDriveCancelAction => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveCancelAction");
        public static string CheckLogicDriveConflictResolverSubTitle => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveConflictResolverSubTitle");
        public static string CheckLogicDriveConflictResolverTitle => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveConflictResolverTitle");
        public static string CheckLogicDriveDeleteArchiveAction => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveDeleteArchiveAction");
        public static string CheckLogicDriveDeleteWarningQuestion => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveDeleteWarningQuestion");
        public static string CheckLogicDriveDriveNotFound => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveDriveNotFound");
        public static string CheckLogicDriveDublicateDriveIdFound => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveDublicateDriveIdFound");
        public static string CheckLogicDriveDublicateDriveLetterFound => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveDublicateDriveLetterFound");
        public static string CheckLogicDriveFoundForeignArchive => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveFoundForeignArchive");
        public static string CheckLogicDriveReceiveError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveReceiveError");
        public static string CheckLogicDriveSuccessAppend => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveSuccessAppend");
        public static string CheckLogicDriveSuccessDelete => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveSuccessDelete");
        public static string CheckLogicDriveUnexpectedError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveUnexpectedError");
        public static string CheckLogicDriveWithStrangeArchiveFiles => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.CheckLogicDriveWithStrangeArchiveFiles");
        public static string ClientAutoUpdateAvailabilityStatusFail => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ClientAutoUpdateAvailabilityStatusFail");
        public static string ClientAutoUpdateAvailabilityStatusOK => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ClientAutoUpdateAvailabilityStatusOK");
        public static string ClientAutoUpdateAvailabilityStatusVersionMismatch => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ClientAutoUpdateAvailabilityStatusVersionMismatch");
        public static string ComputerResetRequestFailed => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ComputerResetRequestFailed");
        public static string ComputerResetRequestSuccess => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ComputerResetRequestSuccess");
        public static string ConfigIsApplied => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ConfigIsApplied");
        public static string DatabaseOnNetworkDriveWarning => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DatabaseOnNetworkDriveWarning");
        public static string DownloadingErrorLogs => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DownloadingErrorLogs");
        public static string DriveConfFilesBlockedOrCorrupted => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesBlockedOrCorrupted");
        public static string DriveConfFilesNotExists => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesNotExists");
        public static string DriveConfFilesNotMatch => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesNotMatch");
        public static string DriveConfFilesNotMatchInfo => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveConfFilesNotMatchInfo");
        public static string DriveNotExists => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DriveNotExists");
        public static string DrivesHardwareInfoRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DrivesHardwareInfoRequest");
        public static string DrivesInfoRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DrivesInfoRequest");
        public static string DublicateDriveId => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DublicateDriveId");
        public static string DublicateDriveInfo => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DublicateDriveInfo");
        public static string DublicateDriveName => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.DublicateDriveName");
        public static string FirmwareTransfer => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.FirmwareTransfer");
        public static string FirstReplicationFrameTime => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.FirstReplicationFrameTime");
        public static string GetNetworkAdapters => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.GetNetworkAdapters");
        public static string GetNetworkAdaptersRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.GetNetworkAdaptersRequest");
        public static string GetServerTimeRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.GetServerTimeRequest");
        public static string IncorrectArchivePath => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.IncorrectArchivePath");
        public static string LastReplicationFrameTime => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.LastReplicationFrameTime");
        public static string LinuxNVRLimits => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.LinuxNVRLimits");
        public static string LogDownloadRequestError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.LogDownloadRequestError");
        public static string LogsArchiveSaveDialogFilter => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.LogsArchiveSaveDialogFilter");
        public static string LogsArchiveSaveDialogTitle => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.LogsArchiveSaveDialogTitle");
        public static string LogsDownloadRequestSuccess => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.LogsDownloadRequestSuccess");
        public static string NVRDriveFormatError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NVRDriveFormatError");
        public static string NVRDriveFormatSuccess => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NVRDriveFormatSuccess");
        public static string NVRDriveNotSelected => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NVRDriveNotSelected");
        public static string NVRWrongPartitionForFormat => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NVRWrongPartitionForFormat");
        public static string NetworkSettingsHaveBeenApplied => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NetworkSettingsHaveBeenApplied");
        public static string NewNetworkInterfaceSettingsError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NewNetworkInterfaceSettingsError");
        public static string NoSelectedDrives => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NoSelectedDrives");
        public static string NotActualConfiguration => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NotActualConfiguration");
        public static string NotChosen => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NotChosen");
        public static string NvrDIskInUseByMcFormatError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.NvrDIskInUseByMcFormatError");
        public static string ReplicationDeactivated => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationDeactivated");
        public static string ReplicationDepth => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationDepth");
        public static string ReplicationInfoRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationInfoRequest");
        public static string ReplicationManualEnabled => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationManualEnabled");
        public static string ReplicationProgressHint => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationProgressHint");
        public static string ReplicationScheduleEnabled => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationScheduleEnabled");
        public static string ReplicationTimeProgressHint => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ReplicationTimeProgressHint");
        public static string ServerAddress => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerAddress");
        public static string ServerArchiveDepth => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerArchiveDepth");
        public static string ServerArchiveFirstTime => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerArchiveFirstTime");
        public static string ServerArchiveLastTime => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerArchiveLastTime");
        public static string ServerInfoRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerInfoRequest");
        public static string ServerIsUnblocked => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerIsUnblocked");
        public static string ServerResetRequestFailed => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerResetRequestFailed");
        public static string ServerResetRequestSuccess => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerResetRequestSuccess");
        public static string ServerSettingsWasntApplied => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerSettingsWasntApplied");
        public static string ServerUnavailable => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.ServerUnavailable");
        public static string UnblockServerFailed => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UnblockServerFailed");
        public static string UnblockServerRequest => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UnblockServerRequest");
        public static string UpdateFileDialogFilter => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UpdateFileDialogFilter");
        public static string UpdateFileWasntSelected => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UpdateFileWasntSelected");
        public static string UpdateTransferCompleted => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UpdateTransferCompleted");
        public static string UpdateTransferError => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.UpdateTransferError");
        public static string WaitingServerResponse => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WaitingServerResponse");
        public static string WrongAddressMaskInput => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WrongAddressMaskInput");
        public static string WrongGatewayAdressInput => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WrongGatewayAdressInput");
        public static string WrongIpAddressInput => LocalizationManager.Instance.Translate("Configurator.ServerSettingsEditor.WrongIpAddressInput");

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
