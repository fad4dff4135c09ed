namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.StagesControl" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class StagesControl
    {
        public static string ApplySettingsPage => LocalizationManager.Instance.Translate("Configurator.StagesControl.ApplySettingsPage");
    }
}
