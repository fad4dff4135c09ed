namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "Common" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Common
    {
        public static string DialogTitle => LocalizationManager.Instance.Translate("Common.DialogTitle");
        public static string IpDevicePackVersion => LocalizationManager.Instance.Translate("Common.IpDevicePackVersion");
        public static string MsgArchiveFilesCorrupted => LocalizationManager.Instance.Translate("Common.MsgArchiveFilesCorrupted");
        public static string MsgFileNotExists => LocalizationManager.Instance.Translate("Common.MsgFileNotExists");
        public static string MsgIncorrectConfig => LocalizationManager.Instance.Translate("Common.MsgIncorrectConfig");
        public static string MsgIncorrectLicense => LocalizationManager.Instance.Translate("Common.MsgIncorrectLicense");
        public static string MsgNotAuthorizated => LocalizationManager.Instance.Translate("Common.MsgNotAuthorizated");
        public static string MsgNotConfigured => LocalizationManager.Instance.Translate("Common.MsgNotConfigured");
        public static string MsgServerUnavailable => LocalizationManager.Instance.Translate("Common.MsgServerUnavailable");
        public static string MsgWrongAuthentificate => LocalizationManager.Instance.Translate("Common.MsgWrongAuthentificate");

        public static class Action
        {
            public static string DaysLower => LocalizationManager.Instance.Translate("Common.Action.DaysLower");
            public static string ErrorLabel => LocalizationManager.Instance.Translate("Common.Action.ErrorLabel");
            public static string HoursLower => LocalizationManager.Instance.Translate("Common.Action.HoursLower");
            public static string MinutesLower => LocalizationManager.Instance.Translate("Common.Action.MinutesLower");
        }

        public static class Analysis
        {
            public static string CamPosRoom => LocalizationManager.Instance.Translate("Common.Analysis.CamPosRoom");
            public static string CamPosStreet => LocalizationManager.Instance.Translate("Common.Analysis.CamPosStreet");
        }

        public static class Config
        {
            public static class SecChannel
            {
                public static string DefaultZoneName => LocalizationManager.Instance.Translate("Common.Config.SecChannel.DefaultZoneName");
                public static string RotationModeBy180Degree => LocalizationManager.Instance.Translate("Common.Config.SecChannel.RotationModeBy180Degree");
                public static string RotationModeBy90AntiClockwiseDegree => LocalizationManager.Instance.Translate("Common.Config.SecChannel.RotationModeBy90AntiClockwiseDegree");
                public static string RotationModeBy90ClockwiseDegree => LocalizationManager.Instance.Translate("Common.Config.SecChannel.RotationModeBy90ClockwiseDegree");
                public static string RotationModeNone => LocalizationManager.Instance.Translate("Common.Config.SecChannel.RotationModeNone");
            }
        }

        public static class SDK
        {
            public static string StreamTypeAlternative => LocalizationManager.Instance.Translate("Common.SDK.StreamTypeAlternative");
            public static string StreamTypeMain => LocalizationManager.Instance.Translate("Common.SDK.StreamTypeMain");
        }
    }
}
