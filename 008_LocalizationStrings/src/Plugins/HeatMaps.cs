namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.HeatMaps" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class HeatMaps
    {
        public static string BeginTimeMoreThanFinishTime => LocalizationManager.Instance.Translate("Plugins.HeatMaps.BeginTimeMoreThanFinishTime");
        public static string BlueGreenYellowRedColorType => LocalizationManager.Instance.Translate("Plugins.HeatMaps.BlueGreenYellowRedColorType");
        public static string BlueRedColorType => LocalizationManager.Instance.Translate("Plugins.HeatMaps.BlueRedColorType");
        public static string ColorScheme => LocalizationManager.Instance.Translate("Plugins.HeatMaps.ColorScheme");
        public static string DaysOfWeek => LocalizationManager.Instance.Translate("Plugins.HeatMaps.DaysOfWeek");
        public static string From => LocalizationManager.Instance.Translate("Plugins.HeatMaps.From");
        public static string HeatMapOnScreenMessage => LocalizationManager.Instance.Translate("Plugins.HeatMaps.HeatMapOnScreenMessage");
        public static string HeatMapWrongRequestSettings => LocalizationManager.Instance.Translate("Plugins.HeatMaps.HeatMapWrongRequestSettings");
        public static string Hours => LocalizationManager.Instance.Translate("Plugins.HeatMaps.Hours");
        public static string HoursTo => LocalizationManager.Instance.Translate("Plugins.HeatMaps.HoursTo");
        public static string NoData => LocalizationManager.Instance.Translate("Plugins.HeatMaps.NoData");
        public static string ScExp => LocalizationManager.Instance.Translate("Plugins.HeatMaps.ScExp");
        public static string ScLin => LocalizationManager.Instance.Translate("Plugins.HeatMaps.ScLin");
        public static string ScLog => LocalizationManager.Instance.Translate("Plugins.HeatMaps.ScLog");
        public static string ShowHeatMapMenuItem => LocalizationManager.Instance.Translate("Plugins.HeatMaps.ShowHeatMapMenuItem");
        public static string VioletYellowColorType => LocalizationManager.Instance.Translate("Plugins.HeatMaps.VioletYellowColorType");
        public static string WrongNormMode => LocalizationManager.Instance.Translate("Plugins.HeatMaps.WrongNormMode");

        public static class GUI
        {
            public static class Report
            {
                public static string HeatMapText1 => LocalizationManager.Instance.Translate("Plugins.HeatMaps.GUI.Report.HeatMapText1");
                public static string HeatMapText2 => LocalizationManager.Instance.Translate("Plugins.HeatMaps.GUI.Report.HeatMapText2");
                public static string HeatMapText3 => LocalizationManager.Instance.Translate("Plugins.HeatMaps.GUI.Report.HeatMapText3");
                public static string HeatMapText4 => LocalizationManager.Instance.Translate("Plugins.HeatMaps.GUI.Report.HeatMapText4");
                public static string HeatMapText5 => LocalizationManager.Instance.Translate("Plugins.HeatMaps.GUI.Report.HeatMapText5");
            }
        }
    }
}
