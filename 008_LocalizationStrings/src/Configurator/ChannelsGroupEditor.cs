namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ChannelsGroupEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ChannelsGroupEditor
    {
        public static string ApplyToNChannels => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ApplyToNChannels");
        public static string ArchiveIsSpezific => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ArchiveIsSpezific");
        public static string ArchiveIsSpezificNeedUseMcArchive => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ArchiveIsSpezificNeedUseMcArchive");
        public static string ArchiveTimeSettingsForNChannels => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ArchiveTimeSettingsForNChannels");
        public static string CanIncreaseServerCpu => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.CanIncreaseServerCpu");
        public static string ChannelsCounterName => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ChannelsCounterName");
        public static string ChannelsForEditing => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ChannelsForEditing");
        public static string DeviceArchive => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.DeviceArchive");
        public static string DeviceMotionDetector => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.DeviceMotionDetector");
        public static string EnabledChannelsCounterName => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.EnabledChannelsCounterName");
        public static string RootObjectName => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.RootObjectName");
        public static string MotionDetector => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.MotionDetector");
        public static string ThinningSettingsAreIncorrect => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.ThinningSettingsAreIncorrect");
        public static string WindowTitle => LocalizationManager.Instance.Translate("Configurator.ChannelsGroupEditor.WindowTitle");
    }
}
