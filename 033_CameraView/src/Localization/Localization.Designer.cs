namespace CameraView.Localization {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Localization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public Localization() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CameraView.Localization.Localization", typeof(Localization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ActionScreenshot {
            get {
                return ResourceManager.GetString("ActionScreenshot", resourceCulture);
            }
        }
        
        public static string ArchiveContextMenuItemText {
            get {
                return ResourceManager.GetString("ArchiveContextMenuItemText", resourceCulture);
            }
        }
        
        public static string ArchiveGoToTimeFrame {
            get {
                return ResourceManager.GetString("ArchiveGoToTimeFrame", resourceCulture);
            }
        }
        
        public static string ArchivePlayBack {
            get {
                return ResourceManager.GetString("ArchivePlayBack", resourceCulture);
            }
        }
        
        public static string ArchivePlayForward {
            get {
                return ResourceManager.GetString("ArchivePlayForward", resourceCulture);
            }
        }
        
        public static string ArchiveSpeed {
            get {
                return ResourceManager.GetString("ArchiveSpeed", resourceCulture);
            }
        }
        
        public static string ArchiveStop {
            get {
                return ResourceManager.GetString("ArchiveStop", resourceCulture);
            }
        }
        
        public static string ArchiveString {
            get {
                return ResourceManager.GetString("ArchiveString", resourceCulture);
            }
        }
        
        public static string AspectRatio {
            get {
                return ResourceManager.GetString("AspectRatio", resourceCulture);
            }
        }
        
        public static string AutoRatioRadioButtonText {
            get {
                return ResourceManager.GetString("AutoRatioRadioButtonText", resourceCulture);
            }
        }
        
        public static string BufferingStatString {
            get {
                return ResourceManager.GetString("BufferingStatString", resourceCulture);
            }
        }
        
        public static string BufferingStatusString {
            get {
                return ResourceManager.GetString("BufferingStatusString", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string ChangeLanguageString {
            get {
                return ResourceManager.GetString("ChangeLanguageString", resourceCulture);
            }
        }
        
        public static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        
        public static string ContainerSizeString {
            get {
                return ResourceManager.GetString("ContainerSizeString", resourceCulture);
            }
        }
        
        public static string DisplayingStatString {
            get {
                return ResourceManager.GetString("DisplayingStatString", resourceCulture);
            }
        }
        
        public static string EnableH264 {
            get {
                return ResourceManager.GetString("EnableH264", resourceCulture);
            }
        }
        
        public static string EndOfArchiveString {
            get {
                return ResourceManager.GetString("EndOfArchiveString", resourceCulture);
            }
        }
        
        public static string FillRatioRadioButtonText {
            get {
                return ResourceManager.GetString("FillRatioRadioButtonText", resourceCulture);
            }
        }
        
        public static string FrameRate {
            get {
                return ResourceManager.GetString("FrameRate", resourceCulture);
            }
        }
        
        public static string FrameRateWarning {
            get {
                return ResourceManager.GetString("FrameRateWarning", resourceCulture);
            }
        }
        
        public static string FullScreenModeContextMenuItemText {
            get {
                return ResourceManager.GetString("FullScreenModeContextMenuItemText", resourceCulture);
            }
        }
        
        public static string GridType1 {
            get {
                return ResourceManager.GetString("GridType1", resourceCulture);
            }
        }
        
        public static string GridType10 {
            get {
                return ResourceManager.GetString("GridType10", resourceCulture);
            }
        }
        
        public static string GridType100 {
            get {
                return ResourceManager.GetString("GridType100", resourceCulture);
            }
        }
        
        public static string GridType12 {
            get {
                return ResourceManager.GetString("GridType12", resourceCulture);
            }
        }
        
        public static string GridType13 {
            get {
                return ResourceManager.GetString("GridType13", resourceCulture);
            }
        }
        
        public static string GridType16 {
            get {
                return ResourceManager.GetString("GridType16", resourceCulture);
            }
        }
        
        public static string GridType2 {
            get {
                return ResourceManager.GetString("GridType2", resourceCulture);
            }
        }
        
        public static string GridType20 {
            get {
                return ResourceManager.GetString("GridType20", resourceCulture);
            }
        }
        
        public static string GridType24 {
            get {
                return ResourceManager.GetString("GridType24", resourceCulture);
            }
        }
        
        public static string GridType25 {
            get {
                return ResourceManager.GetString("GridType25", resourceCulture);
            }
        }
        
        public static string GridType36 {
            get {
                return ResourceManager.GetString("GridType36", resourceCulture);
            }
        }
        
        public static string GridType4 {
            get {
                return ResourceManager.GetString("GridType4", resourceCulture);
            }
        }
        
        public static string GridType6 {
            get {
                return ResourceManager.GetString("GridType6", resourceCulture);
            }
        }
        
        public static string GridType64 {
            get {
                return ResourceManager.GetString("GridType64", resourceCulture);
            }
        }
        
        public static string GridType7 {
            get {
                return ResourceManager.GetString("GridType7", resourceCulture);
            }
        }
        
        public static string GridType8 {
            get {
                return ResourceManager.GetString("GridType8", resourceCulture);
            }
        }
        
        public static string GridType9 {
            get {
                return ResourceManager.GetString("GridType9", resourceCulture);
            }
        }
        
        public static string HideChannelMenuItemText {
            get {
                return ResourceManager.GetString("HideChannelMenuItemText", resourceCulture);
            }
        }
        
        public static string ImageFilesFilter {
            get {
                return ResourceManager.GetString("ImageFilesFilter", resourceCulture);
            }
        }
        
        public static string IncorrentLogin {
            get {
                return ResourceManager.GetString("IncorrentLogin", resourceCulture);
            }
        }
        
        public static string LoginButtonText {
            get {
                return ResourceManager.GetString("LoginButtonText", resourceCulture);
            }
        }
        
        public static string LogOutButtonToolTip {
            get {
                return ResourceManager.GetString("LogOutButtonToolTip", resourceCulture);
            }
        }
        
        public static string NoConnectionText {
            get {
                return ResourceManager.GetString("NoConnectionText", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string PictureResolutionString {
            get {
                return ResourceManager.GetString("PictureResolutionString", resourceCulture);
            }
        }
        
        public static string PlaySound {
            get {
                return ResourceManager.GetString("PlaySound", resourceCulture);
            }
        }
        
        public static string ReceivingStatString {
            get {
                return ResourceManager.GetString("ReceivingStatString", resourceCulture);
            }
        }
        
        public static string RequestingStreamStatusString {
            get {
                return ResourceManager.GetString("RequestingStreamStatusString", resourceCulture);
            }
        }
        
        public static string SaveSettingsButtonText {
            get {
                return ResourceManager.GetString("SaveSettingsButtonText", resourceCulture);
            }
        }
        
        public static string SelectChannelMenuItemText {
            get {
                return ResourceManager.GetString("SelectChannelMenuItemText", resourceCulture);
            }
        }
        
        public static string SelectChannelWindowsTitle {
            get {
                return ResourceManager.GetString("SelectChannelWindowsTitle", resourceCulture);
            }
        }
        
        public static string SettingsButtonTooltip {
            get {
                return ResourceManager.GetString("SettingsButtonTooltip", resourceCulture);
            }
        }
        
        public static string SettingsWindowsTitle {
            get {
                return ResourceManager.GetString("SettingsWindowsTitle", resourceCulture);
            }
        }
        
        public static string ShowDebugInfo {
            get {
                return ResourceManager.GetString("ShowDebugInfo", resourceCulture);
            }
        }
        
        public static string TimestampStatString {
            get {
                return ResourceManager.GetString("TimestampStatString", resourceCulture);
            }
        }
        
        public static string UniformRatioRadioButtonText {
            get {
                return ResourceManager.GetString("UniformRatioRadioButtonText", resourceCulture);
            }
        }
        
        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        public static string WatchString {
            get {
                return ResourceManager.GetString("WatchString", resourceCulture);
            }
        }
    }
}
