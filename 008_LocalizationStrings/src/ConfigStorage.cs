namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "ConfigStorage" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ConfigStorage
    {
        public static class ConfigApi
        {
            public static string ErrorChangeStoragePort => LocalizationManager.Instance.Translate("ConfigStorage.ConfigApi.ErrorChangeStoragePort");
            public static string ErrorLocalIP2 => LocalizationManager.Instance.Translate("ConfigStorage.ConfigApi.ErrorLocalIP2");
            public static string ErrorPrtNegative => LocalizationManager.Instance.Translate("ConfigStorage.ConfigApi.ErrorPrtNegative");
            public static string ErrorRemoveMain => LocalizationManager.Instance.Translate("ConfigStorage.ConfigApi.ErrorRemoveMain");
        }

        public static class Errors
        {
            public static string ConfigurationSyncronizationError => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ConfigurationSyncronizationError");
            public static string ErrorChangeIp => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorChangeIp");
            public static string ErrorChangeIpLocal => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorChangeIpLocal");
            public static string ErrorGetServerInfo => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetServerInfo");
            public static string ErrorWhileReceivingNetoworkAdapters => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorWhileReceivingNetoworkAdapters");
            public static string GetConfigIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.GetConfigIsNull");
            public static string LocalIpSetStorage => LocalizationManager.Instance.Translate("ConfigStorage.Errors.LocalIpSetStorage");
            public static string ServerMissingInConfigurationError => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ServerMissingInConfigurationError");
            public static string UserBlocked => LocalizationManager.Instance.Translate("ConfigStorage.Errors.UserBlocked");
        }
    }
}
