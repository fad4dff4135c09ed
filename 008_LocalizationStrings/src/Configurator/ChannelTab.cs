namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ChannelTab" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ChannelTab
    {
        public static string AllCamerasIsOffHelp => LocalizationManager.Instance.Translate("Configurator.ChannelTab.AllCamerasIsOffHelp");
        public static string AllCamerasIsOnHelp => LocalizationManager.Instance.Translate("Configurator.ChannelTab.AllCamerasIsOnHelp");
        public static string AnalyseTempIsNotSet => LocalizationManager.Instance.Translate("Configurator.ChannelTab.AnalyseTempIsNotSet");
        public static string ArchRecTempIsNotSet => LocalizationManager.Instance.Translate("Configurator.ChannelTab.ArchRecTempIsNotSet");
        public static string CameraHasRotationModeWithAnalytics => LocalizationManager.Instance.Translate("Configurator.ChannelTab.CameraHasRotationModeWithAnalytics");
        public static string CameraIsOffHelp => LocalizationManager.Instance.Translate("Configurator.ChannelTab.CameraIsOffHelp");
        public static string CameraIsOnHelp => LocalizationManager.Instance.Translate("Configurator.ChannelTab.CameraIsOnHelp");
        public static string FaceDetector => LocalizationManager.Instance.Translate("Configurator.ChannelTab.FaceDetector");
        public static string FaceDetectorSettings => LocalizationManager.Instance.Translate("Configurator.ChannelTab.FaceDetectorSettings");
        public static string InteractiveSearch => LocalizationManager.Instance.Translate("Configurator.ChannelTab.InteractiveSearch");
        public static string InteractiveSearchSettings => LocalizationManager.Instance.Translate("Configurator.ChannelTab.InteractiveSearchSettings");
        public static string LoadConfig => LocalizationManager.Instance.Translate("Configurator.ChannelTab.LoadConfig");
        public static string MotionDetectorMustBeActive => LocalizationManager.Instance.Translate("Configurator.ChannelTab.MotionDetectorMustBeActive");
        public static string OpenChannelsState => LocalizationManager.Instance.Translate("Configurator.ChannelTab.OpenChannelsState");
        public static string PerspectiveSettings => LocalizationManager.Instance.Translate("Configurator.ChannelTab.PerspectiveSettings");
        public static string SaveConfig => LocalizationManager.Instance.Translate("Configurator.ChannelTab.SaveConfig");
        public static string SettingsSuccessCleaned => LocalizationManager.Instance.Translate("Configurator.ChannelTab.SettingsSuccessCleaned");
        public static string SoundDetector => LocalizationManager.Instance.Translate("Configurator.ChannelTab.SoundDetector");
        public static string SoundDetectorSettings => LocalizationManager.Instance.Translate("Configurator.ChannelTab.SoundDetectorSettings");
        public static string SoundMustBeActive => LocalizationManager.Instance.Translate("Configurator.ChannelTab.SoundMustBeActive");
        public static string UseOnlyIFramesHelp => LocalizationManager.Instance.Translate("Configurator.ChannelTab.UseOnlyIFramesHelp");
        public static string ZonesAndSizes => LocalizationManager.Instance.Translate("Configurator.ChannelTab.ZonesAndSizes");
    }
}
