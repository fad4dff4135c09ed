namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.LicenseInstallWindow" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class LicenseInstallWindow
    {
        public static string ActivatedSoftKeyDetected => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.ActivatedSoftKeyDetected");
        public static string ActivatedUsbKeyDetected => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.ActivatedUsbKeyDetected");
        public static string AreYouSureFinishInstallation => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.AreYouSureFinishInstallation");
        public static string AutoModeRecommended => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.AutoModeRecommended");
        public static string ChoiseUsbOrSoftKey => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.ChoiseUsbOrSoftKey");
        public static string FinishButton => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.FinishButton");
        public static string InstallationFailed => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.InstallationFailed");
        public static string InstallationSuccessFinished => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.InstallationSuccessFinished");
        public static string InstallationSuccessFinishedHint => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.InstallationSuccessFinishedHint");
        public static string KeyActivated => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.KeyActivated");
        public static string KeyNotActivated => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.KeyNotActivated");
        public static string LicenseDialogFilter => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.LicenseDialogFilter");
        public static string ManualMode => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.ManualMode");
        public static string McKeyReceiveInstructions => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.McKeyReceiveInstructions");
        public static string NextButton => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.NextButton");
        public static string NonActivatedSoftKeyDetected => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.NonActivatedSoftKeyDetected");
        public static string NonActivatedUsbKeyDetected => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.NonActivatedUsbKeyDetected");
        public static string OnlineKeyActivation => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.OnlineKeyActivation");
        public static string OnlineKeyActivationConnecting => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.OnlineKeyActivationConnecting");
        public static string OnlineSoftKeyActivating => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.OnlineSoftKeyActivating");
        public static string OnlineSoftKeyInstalling => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.OnlineSoftKeyInstalling");
        public static string OnlineSoftKeyReceivingLicence => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.OnlineSoftKeyReceivingLicence");
        public static string OnlineUsbKeyInstalling => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.OnlineUsbKeyInstalling");
        public static string SearchingLicenses => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.SearchingLicenses");
        public static string SoftActivateNeedInternet => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.SoftActivateNeedInternet");
        public static string SoftLicenceRequestDialogFilter => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.SoftLicenceRequestDialogFilter");
        public static string SoftUpdateNeedInternet => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.SoftUpdateNeedInternet");
        public static string Title => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.Title");
        public static string UsbActivateNeedInternet => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.UsbActivateNeedInternet");
        public static string UsbUpdateNeedInternet => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.UsbUpdateNeedInternet");
        public static string UserHasNoRightsToInstallLicence => LocalizationManager.Instance.Translate("Configurator.LicenseInstallWindow.UserHasNoRightsToInstallLicence");
    }
}
