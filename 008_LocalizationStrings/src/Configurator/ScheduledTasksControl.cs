namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScheduledTasksControl" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScheduledTasksControl
    {
        public static string CertainMonthsAndDays => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.CertainMonthsAndDays");
        public static string CertainMonthsInLastDay => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.CertainMonthsInLastDay");
        public static string Days => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.Days");
        public static string DeleteTask => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.DeleteTask");
        public static string EditTask => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EditTask");
        public static string EveryDayByMonths => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryDayByMonths");
        public static string EveryDayInCertainTime => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryDayInCertainTime");
        public static string EveryDayIntervalWeek => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryDayIntervalWeek");
        public static string EveryMonthInLastDay => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryMonthInLastDay");
        public static string EveryMonthsbyDays => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryMonthsbyDays");
        public static string EveryWeekAndDays => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryWeekAndDays");
        public static string IntervalWeekAndDays => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.IntervalWeekAndDays");
        public static string Months => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.Months");
        public static string NoDescription => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.NoDescription");
        public static string OnceOnlyDescription => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.OnceOnlyDescription");
        public static string Was => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.Was");
        public static string Will => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.Will");
    }
}
