namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ToursControl" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ToursControl
    {
        public static string DefaultTimeUnits => LocalizationManager.Instance.Translate("Configurator.ToursControl.DefaultTimeUnits");
        public static string Delete => LocalizationManager.Instance.Translate("Configurator.ToursControl.Delete");
        public static string DeletePreset => LocalizationManager.Instance.Translate("Configurator.ToursControl.DeletePreset");
        public static string Header => LocalizationManager.Instance.Translate("Configurator.ToursControl.Header");
        public static string MoveDown => LocalizationManager.Instance.Translate("Configurator.ToursControl.MoveDown");
        public static string MoveUp => LocalizationManager.Instance.Translate("Configurator.ToursControl.MoveUp");
        public static string NewTourDefaultName => LocalizationManager.Instance.Translate("Configurator.ToursControl.NewTourDefaultName");
        public static string PresetNumber => LocalizationManager.Instance.Translate("Configurator.ToursControl.PresetNumber");
        public static string Rename => LocalizationManager.Instance.Translate("Configurator.ToursControl.Rename");
        public static string StayingInterval => LocalizationManager.Instance.Translate("Configurator.ToursControl.StayingInterval");
        public static string ValueIsNotSpecified => LocalizationManager.Instance.Translate("Configurator.ToursControl.ValueIsNotSpecified");
    }
}
