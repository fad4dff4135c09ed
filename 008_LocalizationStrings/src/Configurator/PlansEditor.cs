namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.PlansEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PlansEditor
    {
        public static string AddPLan => LocalizationManager.Instance.Translate("Configurator.PlansEditor.AddPLan");
        public static string CameraAlreadyOnThePlan => LocalizationManager.Instance.Translate("Configurator.PlansEditor.CameraAlreadyOnThePlan");
        public static string DeletePlan => LocalizationManager.Instance.Translate("Configurator.PlansEditor.DeletePlan");
        public static string DeletingPlans => LocalizationManager.Instance.Translate("Configurator.PlansEditor.DeletingPlans");
        public static string NewPlan => LocalizationManager.Instance.Translate("Configurator.PlansEditor.NewPlan");
        public static string QuestDeletePlans => LocalizationManager.Instance.Translate("Configurator.PlansEditor.QuestDeletePlans");
        public static string RenamePlan => LocalizationManager.Instance.Translate("Configurator.PlansEditor.RenamePlan");
        public static string RootPlan => LocalizationManager.Instance.Translate("Configurator.PlansEditor.RootPlan");
        public static string SavePlansImage => LocalizationManager.Instance.Translate("Configurator.PlansEditor.SavePlansImage");
        public static string SensorAlreadyAddedCaption => LocalizationManager.Instance.Translate("Configurator.PlansEditor.SensorAlreadyAddedCaption");
        public static string SensorAlreadyAddedText => LocalizationManager.Instance.Translate("Configurator.PlansEditor.SensorAlreadyAddedText");
    }
}
