namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ConfiguratorStartPage" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ConfiguratorStartPage
    {
        public static string OpenConfigDialogFilter => LocalizationManager.Instance.Translate("Configurator.ConfiguratorStartPage.OpenConfigDialogFilter");
    }
}
