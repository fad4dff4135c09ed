namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.MainMenu" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class MainMenu
    {
        public static string AddingTasks => LocalizationManager.Instance.Translate("Configurator.MainMenu.AddingTasks");
        public static string Cameras => LocalizationManager.Instance.Translate("Configurator.MainMenu.Cameras");
        public static string CannotSet => LocalizationManager.Instance.Translate("Configurator.MainMenu.CannotSet");
        public static string Count => LocalizationManager.Instance.Translate("Configurator.MainMenu.Count");
        public static string Success => LocalizationManager.Instance.Translate("Configurator.MainMenu.Success");
    }
}
