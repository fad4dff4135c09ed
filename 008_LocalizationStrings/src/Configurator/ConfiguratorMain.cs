namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ConfiguratorMain" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ConfiguratorMain
    {
        public static string ConnectingToServer => LocalizationManager.Instance.Translate("Configurator.ConfiguratorMain.ConnectingToServer");
        public static string LicenceNotFoundConfDialog => LocalizationManager.Instance.Translate("Configurator.ConfiguratorMain.LicenceNotFoundConfDialog");
        public static string LicenceNotFoundConfDialogTitle => LocalizationManager.Instance.Translate("Configurator.ConfiguratorMain.LicenceNotFoundConfDialogTitle");
        public static string ProgramName => LocalizationManager.Instance.Translate("Configurator.ConfiguratorMain.ProgramName");
        public static string UserHasNoRights => LocalizationManager.Instance.Translate("Configurator.ConfiguratorMain.UserHasNoRights");
    }
}
