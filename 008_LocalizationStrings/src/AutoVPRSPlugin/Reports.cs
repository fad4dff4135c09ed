namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.Reports" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Reports
    {
        public static string CarReportButton => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.CarReportButton");
        public static string DirectionIn => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.DirectionIn");
        public static string DirectionOut => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.DirectionOut");
        public static string DirectionUnknown => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.DirectionUnknown");
        public static string ExportStarting => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.ExportStarting");
        public static string AutoVPRSForTheLast => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.AutoVPRSForTheLast");
        public static string FromGroup => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.FromGroup");
        public static string FromGroups => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.FromGroups");
        public static string PlatesTotal => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.PlatesTotal");
        public static string AdditionalINfo => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.AdditionalINfo");
        public static string AlarmTooltip => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.AlarmTooltip");
        public static string Color => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.Color");
        public static string DateTime => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.DateTime");
        public static string Direction => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.Direction");
        public static string FullName => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.FullName");
        public static string Groups => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.Groups");
        public static string Model => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.Model");
        public static string NoChannelSelected => LocalizationManager.Instance.Translate("AutoVPRSPlugin.Reports.NoChannelSelected");
    }
}
