namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.ChannelCheckTree" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ChannelCheckTree
    {
        public static string AllChannelsAndObjects => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.AllChannelsAndObjects");
        public static string FaceDetectionModule => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.FaceDetectionModule");
        public static string InteractiveSearchModule => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.InteractiveSearchModule");
        public static string OnvifReady => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.OnvifReady");
        public static string PTZModule => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.PTZModule");
        public static string SearchBoxDefaultText => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.SearchBoxDefaultText");
        public static string SoundModule => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.SoundModule");
        public static string TransmitSound => LocalizationManager.Instance.Translate("GUI.ChannelCheckTree.TransmitSound");
    }
}
