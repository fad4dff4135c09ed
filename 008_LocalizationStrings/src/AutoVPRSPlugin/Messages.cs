namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.Messages" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Messages
    {
        public static string CheckServerMessage => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Messages.CheckServerMessage");
        public static string CloseBarrier => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Messages.CloseBarrier");
        public static string InstallMessage => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Messages.InstallMessage");
        public static string ModuleNotFoundMessage => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Messages.ModuleNotFoundMessage");
        public static string OpenBarrier => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Messages.OpenBarrier");
        public static string ServerErrorMessage => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Messages.ServerErrorMessage");
    }
}
