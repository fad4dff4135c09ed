namespace Localization.Strings.Configurator.ScheduleWizardFolder
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScheduleWizardTriggerPage
    {
        public static string April => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.April");
        public static string August => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.August");
        public static string December => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.December");
        public static string February => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.February");
        public static string Hours => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Hours");
        public static string January => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.January");
        public static string Jule => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Jule");
        public static string June => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.June");
        public static string LastMonth => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.LastMonth");
        public static string March => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.March");
        public static string May => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.May");
        public static string Minutes => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Minutes");
        public static string November => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.November");
        public static string October => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.October");
        public static string Seconds => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Seconds");
        public static string September => LocalizationManager.Instance.Translate("Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.September");
    }
}
