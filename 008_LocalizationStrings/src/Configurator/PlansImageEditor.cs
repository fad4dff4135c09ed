namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.PlansImageEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PlansImageEditor
    {
        public static string AllImages => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.AllImages");
        public static string ChangeLinkDist => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.ChangeLinkDist");
        public static string ChangeTargetPlan => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.ChangeTargetPlan");
        public static string ClearPlanQuestion => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.ClearPlanQuestion");
        public static string CMShowVideo => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.CMShowVideo");
        public static string DeleteCamera => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.DeleteCamera");
        public static string Distance => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.Distance");
        public static string HideCameraFieldOfView => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.HideCameraFieldOfView");
        public static string LinkPointetOnto => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.LinkPointetOnto");
        public static string MsgAttention => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.MsgAttention");
        public static string MsgChannelNotFound => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.MsgChannelNotFound");
        public static string MsgSetSecondLink => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.MsgSetSecondLink");
        public static string ShowCameraFieldOfView => LocalizationManager.Instance.Translate("Configurator.PlansImageEditor.ShowCameraFieldOfView");
    }
}
