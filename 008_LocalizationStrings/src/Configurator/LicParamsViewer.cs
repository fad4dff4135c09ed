namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.LicParamsViewer" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class LicParamsViewer
    {
        public static string AbandonmentObjectChannels => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.AbandonmentObjectChannels");
        public static string AudioUnitsCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.AudioUnitsCount");
        public static string AutomarshalCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.AutomarshalCount");
        public static string CrowdCountingCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.CrowdCountingCount");
        public static string FaceDetectorsUnitsCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.FaceDetectorsUnitsCount");
        public static string FaceRecognitionCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.FaceRecognitionCount");
        public static string FaceRecognLicenses => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.FaceRecognLicenses");
        public static string FireAndSmoke => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.FireAndSmoke");
        public static string FishEye => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.FishEye");
        public static string HardHatDetectionCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.HardHatDetectionCount");
        public static string HeatMapChannels => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.HeatMapChannels");
        public static string InteractiveSearchUnitsCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.InteractiveSearchUnitsCount");
        public static string IPCameraLicenceCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.IPCameraLicenceCount");
        public static string Language => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.Language");
        public static string LoudSound => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.LoudSound");
        public static string MaxClients => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.MaxClients");
        public static string PeopleCnt3DCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.PeopleCnt3DCount");
        public static string PeopleCntCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.PeopleCntCount");
        public static string PersonalControl => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.PersonalControl");
        public static string PlateRecognitionCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.PlateRecognitionCount");
        public static string ProductType => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.ProductType");
        public static string PTZUnitsCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.PTZUnitsCount");
        public static string QueueCounterChannels => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.QueueCounterChannels");
        public static string RegistratorChannels => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.RegistratorChannels");
        public static string ReservedChannels => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.ReservedChannels");
        public static string TimeLimit => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.TimeLimit");
        public static string TrackingCount => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.TrackingCount");
        public static string Videowall => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.Videowall");
        public static string X64SupportsEnabled => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.X64SupportsEnabled");
    }
}
