namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ServerUpdate" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ServerUpdate
    {
        public static string Actions => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.Actions");
        public static string CancelPackageLoad => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.CancelPackageLoad");
        public static string CloseWindowText => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.CloseWindowText");
        public static string CloseWindowTitle => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.CloseWindowTitle");
        public static string DontDownloadPacketToServersHelp => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.DontDownloadPacketToServersHelp");
        public static string Downgrade => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.Downgrade");
        public static string DowngradeInfoText => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.DowngradeInfoText");
        public static string DowngradeInfoTitle => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.DowngradeInfoTitle");
        public static string DownloadConfigurator => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.DownloadConfigurator");
        public static string Downloading => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.Downloading");
        public static string DownloadPacket => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.DownloadPacket");
        public static string DownloadPacketError => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.DownloadPacketError");
        public static string ErrorCreateBackup => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ErrorCreateBackup");
        public static string ErrorInUpdate => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ErrorInUpdate");
        public static string ErrorLaunchProgramm => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ErrorLaunchProgramm");
        public static string ErrorStopServer => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ErrorStopServer");
        public static string ErrorUpdatePacketUncorrect => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ErrorUpdatePacketUncorrect");
        public static string ExternalAdress => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ExternalAdress");
        public static string IncorrectPacketError => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.IncorrectPacketError");
        public static string Info => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.Info");
        public static string InstallHelp => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.InstallHelp");
        public static string IsStorage => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.IsStorage");
        public static string LoadingPacket => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.LoadingPacket");
        public static string LoadPacketError => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.LoadPacketError");
        public static string LoadPacketErrorTitle => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.LoadPacketErrorTitle");
        public static string LoadPacketHelp => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.LoadPacketHelp");
        public static string LoadPacketIncorrectInstaller => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.LoadPacketIncorrectInstaller");
        public static string LoadPacketIncorrectType => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.LoadPacketIncorrectType");
        public static string RevertCurrentServerInfo => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.RevertCurrentServerInfo");
        public static string RevertStorage => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.RevertStorage");
        public static string RevertStorageServerConfirmation => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.RevertStorageServerConfirmation");
        public static string RevertWarningText => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.RevertWarningText");
        public static string RevertWarningTitle => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.RevertWarningTitle");
        public static string SelectPacket => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.SelectPacket");
        public static string ServerName => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ServerName");
        public static string ServerOld => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ServerOld");
        public static string ServerProblems => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ServerProblems");
        public static string Servers => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.Servers");
        public static string ServerUpdateTitle => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ServerUpdateTitle");
        public static string ServerVersion => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.ServerVersion");
        public static string StatusError => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.StatusError");
        public static string StatusInstalling => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.StatusInstalling");
        public static string StatusReadyToDownload => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.StatusReadyToDownload");
        public static string StatusReadyToInstall => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.StatusReadyToInstall");
        public static string StatusReverting => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.StatusReverting");
        public static string StatusWaiting => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.StatusWaiting");
        public static string UpdateAlreadyInstalled => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.UpdateAlreadyInstalled");
        public static string UpdateCanNotBeInstalled => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.UpdateCanNotBeInstalled");
        public static string UpdateCurrentServerInfo => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.UpdateCurrentServerInfo");
        public static string UpdateDate => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.UpdateDate");
        public static string UpdateStorage => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.UpdateStorage");
        public static string UpdatingStatus => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.UpdatingStatus");
        public static string Version => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.Version");
        public static string WaitHelp => LocalizationManager.Instance.Translate("Configurator.ServerUpdate.WaitHelp");
    }
}
