namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.CheckChannelsStatesForm" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CheckChannelsStatesForm
    {
        public static string ExportDialogFilter1 => LocalizationManager.Instance.Translate("Configurator.CheckChannelsStatesForm.ExportDialogFilter1");
        public static string ExportDialogFilter2 => LocalizationManager.Instance.Translate("Configurator.CheckChannelsStatesForm.ExportDialogFilter2");
        public static string ExportError => LocalizationManager.Instance.Translate("Configurator.CheckChannelsStatesForm.ExportError");
        public static string ExportErrorTtitle => LocalizationManager.Instance.Translate("Configurator.CheckChannelsStatesForm.ExportErrorTtitle");
        public static string StreamFormatNotSelected => LocalizationManager.Instance.Translate("Configurator.CheckChannelsStatesForm.StreamFormatNotSelected");
    }
}
