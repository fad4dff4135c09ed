namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ApplyCommonConfigForm" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ApplyCommonConfigForm
    {
        public static string ApplyingConfigIsDone => LocalizationManager.Instance.Translate("Configurator.ApplyCommonConfigForm.ApplyingConfigIsDone");
        public static string ApplyingProcess => LocalizationManager.Instance.Translate("Configurator.ApplyCommonConfigForm.ApplyingProcess");
        public static string CloseConfiguratorConfirm => LocalizationManager.Instance.Translate("Configurator.ApplyCommonConfigForm.CloseConfiguratorConfirm");
        public static string ErrorsFound => LocalizationManager.Instance.Translate("Configurator.ApplyCommonConfigForm.ErrorsFound");
        public static string UnknownError => LocalizationManager.Instance.Translate("Configurator.ApplyCommonConfigForm.UnknownError");
    }
}
