namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.PeopleCounting" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PeopleCounting
    {
        public static class GUI
        {
            public static string EmptyIntervalError => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.EmptyIntervalError");
            public static string IntervalLessThanReportPeriodError => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.IntervalLessThanReportPeriodError");
            public static string IntervalMoreThanReportPeriodError => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.IntervalMoreThanReportPeriodError");
            public static string ValueError => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.ValueError");

            public static class Report
            {
                public static string EnterSeries => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.Report.EnterSeries");
                public static string ExitSeries => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.Report.ExitSeries");
                public static string FromLower => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.Report.FromLower");
                public static string PeopleTotalDetailed => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.Report.PeopleTotalDetailed");
                public static string ToLower => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.Report.ToLower");
                public static string Total => LocalizationManager.Instance.Translate("Plugins.PeopleCounting.GUI.Report.Total");
            }
        }
    }
}
