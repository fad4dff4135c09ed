/*
 * Supplies the IpCam strings as one flat set of static properties. Each property looks up the key
 * "IpCam.<PropertyName>" through LocalizationManager.Instance.Translate every time it is read.
 * There are no nested classes, so every key here has exactly two parts and a property's place in
 * the file does not affect its key. Nothing is cached, so callers get whatever Translate returns
 * at the moment of access.
 */
namespace Localization.Strings
{
    /// <summary>
    /// Holds no fields or state; the class is only a set of read-only properties that forward to
    /// the shared LocalizationManager instance.
    /// </summary>
    public static class IpCam
    {
        /// <summary>
        /// The Overlay properties that follow each map to their own key; sharing a name prefix does
        /// not group them into a nested class or change their key form.
        /// </summary>
        public static string OverlayConstant => LocalizationManager.Instance.Translate("IpCam.OverlayConstant");

        public static string OverlayText => LocalizationManager.Instance.Translate("IpCam.OverlayText");

        public static string OverlayFont => LocalizationManager.Instance.Translate("IpCam.OverlayFont");

        public static string OverlayColor => LocalizationManager.Instance.Translate("IpCam.OverlayColor");

        public static string OverlayDateTime => LocalizationManager.Instance.Translate("IpCam.OverlayDateTime");

        public static string OverlayDynamic => LocalizationManager.Instance.Translate("IpCam.OverlayDynamic");

        public static string OverlayAddress => LocalizationManager.Instance.Translate("IpCam.OverlayAddress");

        public static string AlternativeStreamEnabled => LocalizationManager.Instance.Translate("IpCam.AlternativeStreamEnabled");

        public static string ConverterIsEnabled => LocalizationManager.Instance.Translate("IpCam.ConverterIsEnabled");

        public static string EnablePreview => LocalizationManager.Instance.Translate("IpCam.EnablePreview");

        public static string ServiceIsEnabled => LocalizationManager.Instance.Translate("IpCam.ServiceIsEnabled");

        public static string Compression => LocalizationManager.Instance.Translate("IpCam.Compression");

        public static string Rotation => LocalizationManager.Instance.Translate("IpCam.Rotation");

        public static string Fps => LocalizationManager.Instance.Translate("IpCam.Fps");

        public static string Port => LocalizationManager.Instance.Translate("IpCam.Port");

        public static string IsHideMode => LocalizationManager.Instance.Translate("IpCam.IsHideMode");

        public static string MessageErrorNoCamera => LocalizationManager.Instance.Translate("IpCam.MessageErrorNoCamera");

        public static string AppSettings => LocalizationManager.Instance.Translate("IpCam.AppSettings");

        /// <summary>
        /// InputDevicesSettings and the next property, InputDeviceSettings, differ by one letter
        /// and are separate keys, so each needs its own translation entry.
        /// </summary>
        public static string InputDevicesSettings => LocalizationManager.Instance.Translate("IpCam.InputDevicesSettings");

        public static string InputDeviceSettings => LocalizationManager.Instance.Translate("IpCam.InputDeviceSettings");

        /// <summary>
        /// OverlaySettings and the later OverlayHeader are distinct keys; a translation for one
        /// does not supply the other.
        /// </summary>
        public static string OverlaySettings => LocalizationManager.Instance.Translate("IpCam.OverlaySettings");

        public static string PreviewDisabled => LocalizationManager.Instance.Translate("IpCam.PreviewDisabled");

        public static string StoppedConsole => LocalizationManager.Instance.Translate("IpCam.StoppedConsole");

        public static string StartedConsole => LocalizationManager.Instance.Translate("IpCam.StartedConsole");

        public static string UnknownArgs => LocalizationManager.Instance.Translate("IpCam.UnknownArgs");

        public static string Starting => LocalizationManager.Instance.Translate("IpCam.Starting");

        public static string Stopping => LocalizationManager.Instance.Translate("IpCam.Stopping");

        public static string Hide => LocalizationManager.Instance.Translate("IpCam.Hide");

        public static string Visible => LocalizationManager.Instance.Translate("IpCam.Visible");

        public static string Capturers => LocalizationManager.Instance.Translate("IpCam.Capturers");

        public static string Converters => LocalizationManager.Instance.Translate("IpCam.Converters");

        public static string Senders => LocalizationManager.Instance.Translate("IpCam.Senders");

        public static string ChangePort => LocalizationManager.Instance.Translate("IpCam.ChangePort");

        public static string ServiceUsageIsEnabled => LocalizationManager.Instance.Translate("IpCam.ServiceUsageIsEnabled");

        public static string SettingsChanged => LocalizationManager.Instance.Translate("IpCam.SettingsChanged");

        public static string SettingsSaved => LocalizationManager.Instance.Translate("IpCam.SettingsSaved");

        /// <summary>
        /// The Push properties from here to PushChannelName share only a name prefix; each still
        /// resolves through its own Translate call.
        /// </summary>
        public static string PushSettings => LocalizationManager.Instance.Translate("IpCam.PushSettings");

        public static string PushAddress => LocalizationManager.Instance.Translate("IpCam.PushAddress");

        public static string PushLogin => LocalizationManager.Instance.Translate("IpCam.PushLogin");

        /// <summary>
        /// Returns translated text for the key IpCam.PushPassword, not any stored value; the
        /// property reads no settings.
        /// </summary>
        public static string PushPassword => LocalizationManager.Instance.Translate("IpCam.PushPassword");

        public static string PushEnabled => LocalizationManager.Instance.Translate("IpCam.PushEnabled");

        public static string ChangePush => LocalizationManager.Instance.Translate("IpCam.ChangePush");

        public static string PushChannelName => LocalizationManager.Instance.Translate("IpCam.PushChannelName");

        /// <summary>
        /// The four Header properties run alongside the Settings properties above but use separate
        /// keys, so both sets need their own entries.
        /// </summary>
        public static string OverlayHeader => LocalizationManager.Instance.Translate("IpCam.OverlayHeader");

        public static string InputDeviceHeader => LocalizationManager.Instance.Translate("IpCam.InputDeviceHeader");

        public static string AppHeader => LocalizationManager.Instance.Translate("IpCam.AppHeader");

        public static string PushHeader => LocalizationManager.Instance.Translate("IpCam.PushHeader");

        /// <summary>
        /// As with every property here, the literal key string is all that Translate receives, so
        /// it alone decides which entry is returned.
        /// </summary>
        public static string ColorAndFontSettings => LocalizationManager.Instance.Translate("IpCam.ColorAndFontSettings");
    }
}
