namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ServersConfigEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ServersConfigEditor
    {
        public static string Auto => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Auto");
        public static string AutoAbandObjectDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoAbandObjectDistributionError");
        public static string AutoChannelsDistributionConfirm => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoChannelsDistributionConfirm");
        public static string AutoChannelsDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoChannelsDistributionError");
        public static string AutoChannelsDistributionImp => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoChannelsDistributionImp");
        public static string AutoChannelsDistributionNoServers => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoChannelsDistributionNoServers");
        public static string AutoChooseReservedChannelsConfirm => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoChooseReservedChannelsConfirm");
        public static string AutoCrowdCountingDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoCrowdCountingDistributionError");
        public static string AutoFaceDetectorsDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoFaceDetectorsDistributionError");
        public static string AutoFaceRecognitionsDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoFaceRecognitionsDistributionError");
        public static string AutoFireAndSmokeDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoFireAndSmokeDistributionError");
        public static string AutoHeatMapDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoHeatMapDistributionError");
        public static string AutoInterSearchModulesDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoInterSearchModulesDistributionError");
        public static string AutoPeopleCntDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoPeopleCntDistributionError");
        public static string AutoPersonalControlDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoPersonalControlDistributionError");
        public static string AutoPlaterecognitionsAutomarshalDistributorError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoPlaterecognitionsAutomarshalDistributorError");
        public static string AutoPlateRecognitionsDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoPlateRecognitionsDistributionError");
        public static string AutoPtzModulesDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoPtzModulesDistributionError");
        public static string AutoQueueCountingDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoQueueCountingDistributionError");
        public static string AutoReservedChannelsDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoReservedChannelsDistributionError");
        public static string AutoSoundsModulesDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoSoundsModulesDistributionError");
        public static string AutoTrackingDistributionError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.AutoTrackingDistributionError");
        public static string Bind => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Bind");
        public static string Cancel => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Cancel");
        public static string ChannelsLimitsExceeded => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.ChannelsLimitsExceeded");
        public static string ClearChannelsDistributionConfirm => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.ClearChannelsDistributionConfirm");
        public static string Configure => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Configure");
        public static string DeactivateReplicationServerConfirm => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.DeactivateReplicationServerConfirm");
        public static string FaceDetectModuleIconHint => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.FaceDetectModuleIconHint");
        public static string Header2 => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Header2");
        public static string InteractiveModuleIconHint => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.InteractiveModuleIconHint");
        public static string IsReplicationServer => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.IsReplicationServer");
        public static string LicenceLimits => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.LicenceLimits");
        public static string MainChannelType => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.MainChannelType");
        public static string MoveDown => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.MoveDown");
        public static string MoveUp => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.MoveUp");
        public static string PTZModuleIconHint => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.PTZModuleIconHint");
        public static string Rename => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Rename");
        public static string ReservedChannelType => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.ReservedChannelType");
        public static string SoundModuleIconHint => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.SoundModuleIconHint");
        public static string Unbind => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.Unbind");
        public static string UpnpNotConfigured => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.UpnpNotConfigured");
        public static string UpnpStatusActive => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.UpnpStatusActive");
        public static string UpnpStatusIncorrectConfig => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.UpnpStatusIncorrectConfig");
        public static string UpnpStatusLicenceError => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.UpnpStatusLicenceError");
        public static string UseFastReservation => LocalizationManager.Instance.Translate("Configurator.ServersConfigEditor.UseFastReservation");
    }
}
