namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.SecObjectSettingsEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SecObjectSettingsEditor
    {
        public static string ApplyAnalyseSettingsConfirm => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.ApplyAnalyseSettingsConfirm");
        public static string ApplyArchiveSettingsConfirm => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.ApplyArchiveSettingsConfirm");
        public static string ApplyChannelConnectionSettingsConfirm => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.ApplyChannelConnectionSettingsConfirm");
        public static string ApplyScenariosConfirm => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.ApplyScenariosConfirm");
        public static string ApplyScheduleSettingsConfirm => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.ApplyScheduleSettingsConfirm");
        public static string EditWithDifferentSchedules => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.EditWithDifferentSchedules");
        public static string EditWithDifferentSchedulesTitle => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.EditWithDifferentSchedulesTitle");
        public static string GeoSettingsQuestion => LocalizationManager.Instance.Translate("Configurator.SecObjectSettingsEditor.GeoSettingsQuestion");
    }
}
