namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ServersTab" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ServersTab
    {
        public static string ImportantArchiveMark => LocalizationManager.Instance.Translate("Configurator.ServersTab.ImportantArchiveMark");
        public static string CheckIntegrityBeforeDetach => LocalizationManager.Instance.Translate("Configurator.ServersTab.CheckIntegrityBeforeDetach");
        public static string CheckServerState => LocalizationManager.Instance.Translate("Configurator.ServersTab.CheckServerState");
        public static string FromMainServer => LocalizationManager.Instance.Translate("Configurator.ServersTab.FromMainServer");
        public static string FromReplicationServer => LocalizationManager.Instance.Translate("Configurator.ServersTab.FromReplicationServer");
        public static string FromReservingServer => LocalizationManager.Instance.Translate("Configurator.ServersTab.FromReservingServer");
        public static string GetDataAboutMainServer => LocalizationManager.Instance.Translate("Configurator.ServersTab.GetDataAboutMainServer");
        public static string Main => LocalizationManager.Instance.Translate("Configurator.ServersTab.Main");
        public static string NeedTryFixServer => LocalizationManager.Instance.Translate("Configurator.ServersTab.NeedTryFixServer");
        public static string NeedUpdate => LocalizationManager.Instance.Translate("Configurator.ServersTab.NeedUpdate");
        public static string PortNotSpecified => LocalizationManager.Instance.Translate("Configurator.ServersTab.PortNotSpecified");
        public static string Replication => LocalizationManager.Instance.Translate("Configurator.ServersTab.Replication");
        public static string Reserving => LocalizationManager.Instance.Translate("Configurator.ServersTab.Reserving");
        public static string ScenarioActionError => LocalizationManager.Instance.Translate("Configurator.ServersTab.ScenarioActionError");
        public static string ScenarioError => LocalizationManager.Instance.Translate("Configurator.ServersTab.ScenarioError");
        public static string ServerArchiveError => LocalizationManager.Instance.Translate("Configurator.ServersTab.ServerArchiveError");
        public static string ServerBlockedError => LocalizationManager.Instance.Translate("Configurator.ServersTab.ServerBlockedError");
        public static string ServerDisconnectError => LocalizationManager.Instance.Translate("Configurator.ServersTab.ServerDisconnectError");
        public static string ServerLicenseError => LocalizationManager.Instance.Translate("Configurator.ServersTab.ServerLicenseError");
        public static string TryFixDisconnectError => LocalizationManager.Instance.Translate("Configurator.ServersTab.TryFixDisconnectError");
        public static string WrongNetworkAddress => LocalizationManager.Instance.Translate("Configurator.ServersTab.WrongNetworkAddress");
    }
}
