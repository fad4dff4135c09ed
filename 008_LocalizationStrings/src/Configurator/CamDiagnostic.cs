namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.CamDiagnostic" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CamDiagnostic
    {
        public static string ConnectionAttemptTryingName => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.ConnectionAttemptTryingName");
        public static string IcmpAvgReplyTimeName => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.IcmpAvgReplyTimeName");
        public static string IcmpAvgReplyTimeTip => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.IcmpAvgReplyTimeTip");
        public static string IcmpMaxReplyTimeName => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.IcmpMaxReplyTimeName");
        public static string IcmpMaxReplyTimeTip => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.IcmpMaxReplyTimeTip");
        public static string IcmpPacketLostPercentageName => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.IcmpPacketLostPercentageName");
        public static string IcmpPacketLostPercentageTip => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.IcmpPacketLostPercentageTip");
        public static string PacketLostCountName => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.PacketLostCountName");
        public static string PacketLostCountTip => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.PacketLostCountTip");
        public static string UnavaliablePortsFound => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.UnavaliablePortsFound");

        public static class ConnectionStatus
        {
            public static string AuthorizedError => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.ConnectionStatus.AuthorizedError");
        }

        public static class StreamTypeNames
        {
            public static string Alarm => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.Alarm");
            public static string AlternativeSound => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.AlternativeSound");
            public static string AlternativeVideo => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.AlternativeVideo");
            public static string MainSound => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.MainSound");
            public static string MainVideo => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.MainVideo");
            public static string MotionDetector => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.MotionDetector");
            public static string OutputSound => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.StreamTypeNames.OutputSound");
        }

        public static class LogVisualizer
        {
            public static string ConnectionUnknownErrorAdvice => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.LogVisualizer.ConnectionUnknownErrorAdvice");
            public static string NextConnectionWillBeAdvice => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.LogVisualizer.NextConnectionWillBeAdvice");
            public static string ReceivingAudioDataUnknownErrorAdvice => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.LogVisualizer.ReceivingAudioDataUnknownErrorAdvice");
            public static string ReceivingDataUnknownErrorAdvice => LocalizationManager.Instance.Translate("Configurator.CamDiagnostic.LogVisualizer.ReceivingDataUnknownErrorAdvice");
        }
    }
}
