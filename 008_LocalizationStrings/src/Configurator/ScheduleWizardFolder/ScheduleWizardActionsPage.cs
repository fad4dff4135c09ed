namespace Localization.Strings.Configurator.ScheduleWizardFolder
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScheduleWizardFolder.ScheduleWizardActionsPage" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScheduleWizardActionsPage
    {
        public static string ActionAdding => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardActionsPage.ActionAdding");
        public static string TaskAdding => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardActionsPage.TaskAdding");
    }
}
