namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "FaceRecognitionPlugin" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class FaceRecognitionPlugin
    {
        public static string additionalInfo => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.additionalInfo");
        public static string AllPictures => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.AllPictures");
        public static string Channels => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Channels");
        public static string Choose => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Choose");
        public static string Error => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Error");
        public static string ErrorLoad => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.ErrorLoad");
        public static string Export => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Export");
        public static string firstName => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.firstName");
        public static string Groups => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Groups");
        public static string lastName => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.lastName");
        public static string ModuleName => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.ModuleName");
        public static string NotExcecuteCommand => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.NotExcecuteCommand");
        public static string patronymic => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.patronymic");
        public static string SelectFace => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.SelectFace");
        public static string Time => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Time");

        public static class Catalog
        {
            public static string AddingRecord => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.AddingRecord");
            public static string ErrorAdding => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.ErrorAdding");
            public static string ErrorIndexes => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.ErrorIndexes");
            public static string RecordEditing => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.RecordEditing");
            public static string SureRemoveRecord => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.SureRemoveRecord");
            public static string DataBase => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.DataBase");
            public static string DataBaseCognitec => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.DataBaseCognitec");
            public static string ErrorAddingNoArchive => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.ErrorAddingNoArchive");
            public static string GroupsEditing => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.GroupsEditing");
            public static string SureRemoveGroup => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.SureRemoveGroup");
            public static string Wait => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Catalog.Wait");
        }

        public static class Reports
        {
            public static string FacesForThePast => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.FacesForThePast");
            public static string FromLower => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.FromLower");
            public static string ReportNote => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.ReportNote");
            public static string ToLower => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.ToLower");
            public static string TotalRec => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.TotalRec");
            public static string TotalUnk => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.TotalUnk");
            public static string UnkCntNote => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.UnkCntNote");
            public static string AdditionalInfo => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.AdditionalInfo");
            public static string ExportHeader => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.ExportHeader");
            public static string ExportStarting => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.ExportStarting");
            public static string FromGroup => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.FromGroup");
            public static string FromGroups => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.FromGroups");
            public static string FullName => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.FullName");
            public static string Groups => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.Groups");
            public static string IsAlarmTooltip => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.IsAlarmTooltip");
            public static string Time => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Reports.Time");
        }

        public static class Visualiser
        {
            public static string Header => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Visualiser.Header");
            public static string ViewerSettings => LocalizationManager.Instance.Translate("FaceRecognitionPlugin.Visualiser.ViewerSettings");
        }
    }
}
