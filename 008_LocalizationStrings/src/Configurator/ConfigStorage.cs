namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ConfigStorage" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ConfigStorage
    {
        public static string AddingServerIncorrectLicense => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.AddingServerIncorrectLicense");
        public static string Attention => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Attention");
        public static string AuthFor => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.AuthFor");
        public static string ButtonUnbindServer => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ButtonUnbindServer");
        public static string CantFindServer => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.CantFindServer");
        public static string ChangesForOfflineServer => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ChangesForOfflineServer");
        public static string ConfigureSelectedServer => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ConfigureSelectedServer");
        public static string ConfName => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ConfName");
        public static string DontMatchesLicenseTypes => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.DontMatchesLicenseTypes");
        public static string EhkIsCorruptedQuest => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.EhkIsCorruptedQuest");
        public static string EhkIsDisconnect => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.EhkIsDisconnect");
        public static string EnterCorrectPort => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.EnterCorrectPort");
        public static string ErrorCheckUser => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ErrorCheckUser");
        public static string ErrorMainIsUnavailable => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ErrorMainIsUnavailable");
        public static string ErrorNeedChangeIpFirst => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ErrorNeedChangeIpFirst");
        public static string ErrorOpenConfigFile => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ErrorOpenConfigFile");
        public static string ErrorWrongProductTypes => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ErrorWrongProductTypes");
        public static string FailFixServerAddress => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.FailFixServerAddress");
        public static string FailMainIsOff => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.FailMainIsOff");
        public static string IpAddressesAdapters => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.IpAddressesAdapters");
        public static string MainCurrentMain => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainCurrentMain");
        public static string MainCurrentMainButton => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainCurrentMainButton");
        public static string MainServerLicenceOffDescr => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainServerLicenceOffDescr");
        public static string MainServerOff => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainServerOff");
        public static string MainServerOff3 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainServerOff3");
        public static string MainServerOff4 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainServerOff4");
        public static string MainServerOffDescr => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.MainServerOffDescr");
        public static string NeedChangeLocalIp => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.NeedChangeLocalIp");
        public static string NeedRestartConfByChangeIp => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.NeedRestartConfByChangeIp");
        public static string OneOfTwoIsDisconnect => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.OneOfTwoIsDisconnect");
        public static string OpenEmptyConfigurator => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.OpenEmptyConfigurator");
        public static string ProbableSure => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ProbableSure");
        public static string ProductTypeDoesntMatchWhileMakeServermain => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ProductTypeDoesntMatchWhileMakeServermain");
        public static string SameServerExist => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.SameServerExist");
        public static string ServerAddress => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ServerAddress");
        public static string ServerNameClose => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ServerNameClose");
        public static string ServerSettingsDisconnect => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ServerSettingsDisconnect");
        public static string StandNameClose => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.StandNameClose");
        public static string SuccessChangeAddress => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.SuccessChangeAddress");
        public static string SuccessConfWillBeRestart => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.SuccessConfWillBeRestart");
        public static string SuccessConfWillBeRestart1 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.SuccessConfWillBeRestart1");
        public static string SuccessMainServerIsOn => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.SuccessMainServerIsOn");
        public static string SuccessTryConnect => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.SuccessTryConnect");
        public static string Sure => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Sure");
        public static string Text1 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text1");
        public static string Text10 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text10");
        public static string Text11 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text11");
        public static string Text12 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text12");
        public static string Text13 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text13");
        public static string Text14 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text14");
        public static string Text15 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text15");
        public static string Text16 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text16");
        public static string Text2 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text2");
        public static string Text3 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text3");
        public static string Text4 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text4");
        public static string Text5 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text5");
        public static string Text6 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text6");
        public static string Text7 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text7");
        public static string Text8 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text8");
        public static string Text9 => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.Text9");
        public static string ThereAreRedefinedChannelBindings => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.ThereAreRedefinedChannelBindings");
        public static string TrymakeCurrentMainQuest => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.TrymakeCurrentMainQuest");
        public static string UnbindingServerUnavailable => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.UnbindingServerUnavailable");
        public static string VersionsWrongConf => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.VersionsWrongConf");
        public static string VersionsWrongConfServ => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.VersionsWrongConfServ");
        public static string WrongLicense => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.WrongLicense");
        public static string WrongNewServerUrl => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.WrongNewServerUrl");
    }
}
