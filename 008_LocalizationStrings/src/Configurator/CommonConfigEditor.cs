namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.CommonConfigEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CommonConfigEditor
    {
        public static string CheckingConfigIntegrityError => LocalizationManager.Instance.Translate("Configurator.CommonConfigEditor.CheckingConfigIntegrityError");
        public static string ConfiguratorHelpButtonTextAddCamera => LocalizationManager.Instance.Translate("Configurator.CommonConfigEditor.ConfiguratorHelpButtonTextAddCamera");
        public static string ConfiguratorHelpHeaderNoCameras => LocalizationManager.Instance.Translate("Configurator.CommonConfigEditor.ConfiguratorHelpHeaderNoCameras");
        public static string ConfiguratorHelpTextNoCameras => LocalizationManager.Instance.Translate("Configurator.CommonConfigEditor.ConfiguratorHelpTextNoCameras");
    }
}
