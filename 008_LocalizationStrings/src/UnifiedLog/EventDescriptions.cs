namespace Localization.Strings.UnifiedLog
{
    /// <summary>
    /// Generated accessors for the "UnifiedLog.EventDescriptions" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class EventDescriptions
    {
        public static string CmdDownBarrierAutomaticDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.CmdDownBarrierAutomaticDescription");
        public static string CmdDownBarrierManualDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.CmdDownBarrierManualDescription");
        public static string CmdUpBarrierAutomaticDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.CmdUpBarrierAutomaticDescription");
        public static string CmdUpBarrierManualDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.CmdUpBarrierManualDescription");
        public static string OrionRecognizedDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.OrionRecognizedDescription");
        public static string PlateRecognizedDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.PlateRecognizedDescription");
    }
}
