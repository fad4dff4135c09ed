namespace Localization.Strings.Configurator.ScheduleWizardFolder
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScheduleWizardFolder.ScheduleActionSelector" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScheduleActionSelector
    {
        public static string ActionIncorrectConfigured => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleActionSelector.ActionIncorrectConfigured");
        public static string ActionIncorrectConfiguredTitle => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleActionSelector.ActionIncorrectConfiguredTitle");
    }
}
