namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScheduledTasksControl" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScheduledTasksControl
    {
        public static string HoursIm => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.HoursIm");
        public static string HoursRod => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.HoursRod");
        public static string HoursVin => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.HoursVin");
        public static string IntervalDescription => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.IntervalDescription");
        public static string MinutesIm => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.MinutesIm");
        public static string MinutesRod => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.MinutesRod");
        public static string MinutesVin => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.MinutesVin");
        public static string SecondsIm => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.SecondsIm");
        public static string SecondsRod => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.SecondsRod");
        public static string SecondsVin => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.SecondsVin");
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
        public static string EveryDayDescription2 => LocalizationManager.Instance.Translate("Configurator.ScheduledTasksControl.EveryDayDescription2");
    }
}
