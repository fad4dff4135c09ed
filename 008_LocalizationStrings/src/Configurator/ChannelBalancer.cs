namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ChannelBalancer" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ChannelBalancer
    {
        public static string AbandonedObjectModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.AbandonedObjectModuleLicenceExceeded");
        public static string ActivityMonitoringModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.ActivityMonitoringModuleLicenceExceeded");
        public static string CrowdCounterModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.CrowdCounterModuleLicenceExceeded");
        public static string FaceDetectionModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.FaceDetectionModuleLicenceExceeded");
        public static string FaceRecognitionModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.FaceRecognitionModuleLicenceExceeded");
        public static string FishEyeModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.FishEyeModuleLicenceExceeded");
        public static string HardHatDetectionModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.HardHatDetectionModuleLicenceExceeded");
        public static string HeatMapModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.HeatMapModuleLicenceExceeded");
        public static string InteractiveSearchModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.InteractiveSearchModuleLicenceExceeded");
        public static string PeopleCounter3DModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.PeopleCounter3DModuleLicenceExceeded");
        public static string PeopleCounterModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.PeopleCounterModuleLicenceExceeded");
        public static string PlateRecognitionAutoMarshalModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.PlateRecognitionAutoMarshalModuleLicenceExceeded");
        public static string PlateRecognitionCalvaraModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.PlateRecognitionCalvaraModuleLicenceExceeded");
        public static string PtzModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.PtzModuleLicenceExceeded");
        public static string QueueCounterModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.QueueCounterModuleLicenceExceeded");
        public static string SmokeFireDetectionModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.SmokeFireDetectionModuleLicenceExceeded");
        public static string SoundDetectionModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.SoundDetectionModuleLicenceExceeded");
        public static string SoundModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.SoundModuleLicenceExceeded");
        public static string TrackingModuleLicenceExceeded => LocalizationManager.Instance.Translate("Configurator.ChannelBalancer.TrackingModuleLicenceExceeded");
    }
}
