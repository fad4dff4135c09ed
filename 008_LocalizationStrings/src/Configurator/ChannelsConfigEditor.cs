namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ChannelsConfigEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ChannelsConfigEditor
    {
        public static string AddChannelMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.AddChannelMenuItem");
        public static string AddSecurityObjectMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.AddSecurityObjectMenuItem");
        public static string AllSecurityObjectsAndChannelsSelected => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.AllSecurityObjectsAndChannelsSelected");
        public static string CameraSearchSubTitle => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.CameraSearchSubTitle");
        public static string CameraSearchTitle => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.CameraSearchTitle");
        public static string ChannelName => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ChannelName");
        public static string ChannelsConfigDialogFilter => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ChannelsConfigDialogFilter");
        public static string ChannelsConfigLoadError => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ChannelsConfigLoadError");
        public static string ChannelsConfigSaveError => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ChannelsConfigSaveError");
        public static string ClickHereFindCamerasBallon => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ClickHereFindCamerasBallon");
        public static string CollapseAllMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.CollapseAllMenuItem");
        public static string CopyMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.CopyMenuItem");
        public static string CutMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.CutMenuItem");
        public static string DeleteMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.DeleteMenuItem");
        public static string ElementDeleteConfirmDialog => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ElementDeleteConfirmDialog");
        public static string ElementDeleteConfirmDialogTitle => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ElementDeleteConfirmDialogTitle");
        public static string Error => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.Error");
        public static string ExpandAllMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.ExpandAllMenuItem");
        public static string LoadChannelsConfigMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.LoadChannelsConfigMenuItem");
        public static string MDZoneDefaultName => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.MDZoneDefaultName");
        public static string MoveDownMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.MoveDownMenuItem");
        public static string MoveUpMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.MoveUpMenuItem");
        public static string OpenInBrowserMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.OpenInBrowserMenuItem");
        public static string PasteMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.PasteMenuItem");
        public static string RenameMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.RenameMenuItem");
        public static string SaveChannelsConfigMenuItem => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.SaveChannelsConfigMenuItem");
        public static string SecurityObjectName => LocalizationManager.Instance.Translate("Configurator.ChannelsConfigEditor.SecurityObjectName");
    }
}
