namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.RecordingShedule" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class RecordingShedule
    {
        public static string CopyFrom0 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom0");
        public static string CopyFrom1 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom1");
        public static string CopyFrom2 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom2");
        public static string CopyFrom3 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom3");
        public static string CopyFrom4 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom4");
        public static string CopyFrom5 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom5");
        public static string CopyFrom6 => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.CopyFrom6");
        public static string RecordAlways => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.RecordAlways");
        public static string RecordByDetectionAndEvent => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.RecordByDetectionAndEvent");
        public static string RecordByEvent => LocalizationManager.Instance.Translate("Configurator.RecordingShedule.RecordByEvent");
    }
}
