namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "DordeTec" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class DordeTec
    {
        public static class StatusWindow
        {
            public static string DemoVersionProgramName => LocalizationManager.Instance.Translate("DordeTec.StatusWindow.DemoVersionProgramName");
            public static string ExitConfirm => LocalizationManager.Instance.Translate("DordeTec.StatusWindow.ExitConfirm");
            public static string ShowWindowMenuItem => LocalizationManager.Instance.Translate("DordeTec.StatusWindow.ShowWindowMenuItem");
            public static string StopNExitMenuItem => LocalizationManager.Instance.Translate("DordeTec.StatusWindow.StopNExitMenuItem");
            public static string UserHasNoRights => LocalizationManager.Instance.Translate("DordeTec.StatusWindow.UserHasNoRights");
            public static string WrongUserOrPassword => LocalizationManager.Instance.Translate("DordeTec.StatusWindow.WrongUserOrPassword");
        }
    }
}
