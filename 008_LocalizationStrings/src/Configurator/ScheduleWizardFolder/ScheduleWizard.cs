namespace Localization.Strings.Configurator.ScheduleWizardFolder
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScheduleWizardFolder.ScheduleWizard" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScheduleWizard
    {
        public static string EveryDayRepeatInterval => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.EveryDayRepeatInterval");
        public static string EveryHour => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.EveryHour");
        public static string EveryMinute => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.EveryMinute");
        public static string MonthRepeatInterval1 => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval1");
        public static string MonthRepeatInterval2 => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval2");
        public static string RepeatInterval => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.RepeatInterval");
        public static string TaskActionsStage => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.TaskActionsStage");
        public static string TaskNameNDescriptionStage => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.TaskNameNDescriptionStage");
        public static string TaskTriggerStage => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizard.TaskTriggerStage");
    }
}
