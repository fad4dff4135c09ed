namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.Monitoring" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Monitoring
    {
        public static string CheckConnectionFailureMessage => LocalizationManager.Instance.Translate("Configurator.Monitoring.CheckConnectionFailureMessage");
        public static string CheckConnectionSuccessMessage => LocalizationManager.Instance.Translate("Configurator.Monitoring.CheckConnectionSuccessMessage");
        public static string CheckConnectionTitle => LocalizationManager.Instance.Translate("Configurator.Monitoring.CheckConnectionTitle");
        public static string CheckUnckeckAll => LocalizationManager.Instance.Translate("Configurator.Monitoring.CheckUnckeckAll");
        public static string EmailSettingsWindowHeader => LocalizationManager.Instance.Translate("Configurator.Monitoring.EmailSettingsWindowHeader");
        public static string ErrorGetEmailSettings => LocalizationManager.Instance.Translate("Configurator.Monitoring.ErrorGetEmailSettings");
        public static string ErrorNullServerFrom => LocalizationManager.Instance.Translate("Configurator.Monitoring.ErrorNullServerFrom");
        public static string ErrorSaveMonitoringEmail => LocalizationManager.Instance.Translate("Configurator.Monitoring.ErrorSaveMonitoringEmail");
        public static string FiveSec => LocalizationManager.Instance.Translate("Configurator.Monitoring.FiveSec");
        public static string NotConfigured => LocalizationManager.Instance.Translate("Configurator.Monitoring.NotConfigured");
        public static string Sec30 => LocalizationManager.Instance.Translate("Configurator.Monitoring.Sec30");
        public static string Sec45 => LocalizationManager.Instance.Translate("Configurator.Monitoring.Sec45");
        public static string TenSec => LocalizationManager.Instance.Translate("Configurator.Monitoring.TenSec");
        public static string TwoSec => LocalizationManager.Instance.Translate("Configurator.Monitoring.TwoSec");
        public static string VerifyConnection => LocalizationManager.Instance.Translate("Configurator.Monitoring.VerifyConnection");
    }
}
