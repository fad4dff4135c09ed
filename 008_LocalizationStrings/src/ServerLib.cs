namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "ServerLib" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ServerLib
    {
        public static string ConfigIsNotSet => LocalizationManager.Instance.Translate("ServerLib.ConfigIsNotSet");
        public static string HtmlServerNotConfigured => LocalizationManager.Instance.Translate("ServerLib.HtmlServerNotConfigured");
        public static string IncorrectMaxArchiveSize1 => LocalizationManager.Instance.Translate("ServerLib.IncorrectMaxArchiveSize1");
        public static string IncorrectMaxArchiveSize2 => LocalizationManager.Instance.Translate("ServerLib.IncorrectMaxArchiveSize2");
        public static string IncorrectMinArchiveSize1 => LocalizationManager.Instance.Translate("ServerLib.IncorrectMinArchiveSize1");
        public static string IncorrectMinArchiveSize2 => LocalizationManager.Instance.Translate("ServerLib.IncorrectMinArchiveSize2");
        public static string NewServerConfigIsVersionProblem => LocalizationManager.Instance.Translate("ServerLib.NewServerConfigIsVersionProblem");
        public static string UnavailableArchiveDrive => LocalizationManager.Instance.Translate("ServerLib.UnavailableArchiveDrive");
        public static string WrongServerSettingsSchema => LocalizationManager.Instance.Translate("ServerLib.WrongServerSettingsSchema");
    }
}
