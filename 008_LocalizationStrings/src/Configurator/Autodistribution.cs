namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.Autodistribution" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Autodistribution
    {
        public static string AutodistributionErrorsHeader => LocalizationManager.Instance.Translate("Configurator.Autodistribution.AutodistributionErrorsHeader");
        public static string AutodistributionErrorSource => LocalizationManager.Instance.Translate("Configurator.Autodistribution.AutodistributionErrorSource");
        public static string AutoDistributionWaitDialogMessage => LocalizationManager.Instance.Translate("Configurator.Autodistribution.AutoDistributionWaitDialogMessage");
    }
}
