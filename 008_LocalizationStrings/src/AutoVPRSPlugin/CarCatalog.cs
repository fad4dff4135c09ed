namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.CarCatalog" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class CarCatalog
    {
        public static string AddRecordToCatalog => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.AddRecordToCatalog");
        public static string CardEditing => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.CardEditing");
        public static string CatalogHeader => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.CatalogHeader");
        public static string ErorrTheSameGroupName => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ErorrTheSameGroupName");
        public static string ErorrTheSamePlate => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ErorrTheSamePlate");
        public static string Export => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.Export");
        public static string ExportErrorMsg => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ExportErrorMsg");
        public static string ExportFileAccessErrorMsg => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ExportFileAccessErrorMsg");
        public static string ExportFilePrefix => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ExportFilePrefix");
        public static string ExportSuccess => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ExportSuccess");
        public static string GroupsEditing => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.GroupsEditing");
        public static string ImportErrorMsg => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ImportErrorMsg");
        public static string ImportFileAccessErrore => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ImportFileAccessErrore");
        public static string ImportSuccess => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.ImportSuccess");
        public static string SureRemoveCatalog => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.SureRemoveCatalog");
        public static string SureRemoveCatalogAll => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.SureRemoveCatalogAll");
        public static string SureRemoveGroup => LocalizationManager.Instance.Translate("AutoVPRSPlugin.CarCatalog.SureRemoveGroup");
    }
}
