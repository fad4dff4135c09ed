namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.CheckServersStatesForm" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CheckServersStatesForm
    {
        public static string InCheckingStatus => LocalizationManager.Instance.Translate("Configurator.CheckServersStatesForm.InCheckingStatus");
        public static string ServerBelongsToAnotherSystem => LocalizationManager.Instance.Translate("Configurator.CheckServersStatesForm.ServerBelongsToAnotherSystem");
        public static string ServerInfo => LocalizationManager.Instance.Translate("Configurator.CheckServersStatesForm.ServerInfo");
        public static string ServerIsNotConfigured => LocalizationManager.Instance.Translate("Configurator.CheckServersStatesForm.ServerIsNotConfigured");
        public static string WindowTitle => LocalizationManager.Instance.Translate("Configurator.CheckServersStatesForm.WindowTitle");
    }
}
