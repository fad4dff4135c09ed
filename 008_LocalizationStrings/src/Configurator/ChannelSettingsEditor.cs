/*
 * Turns fixed translation keys for the channel-settings editor into typed static properties, so
 * callers write ChannelSettingsEditor.Camera instead of a key string. Each getter passes one
 * literal dotted key to LocalizationManager.Instance.Translate and returns whatever that call
 * gives back. Neither class has fields or a static constructor, and Instance is fetched fresh on
 * every read. The only order required is that the manager is reachable when a property is first
 * read, not when the class is loaded.
 */
namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ChannelSettingsEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ChannelSettingsEditor
    {
        /// <summary>
        /// Worked example of the key scheme: the namespace suffix "Configurator", the class name
        /// "ChannelSettingsEditor" and the property name "Camera" joined by dots give
        /// "Configurator.ChannelSettingsEditor.Camera". The key is a plain string literal, so
        /// renaming the property in an IDE leaves this key untouched. Changing only the literal
        /// changes which entry is looked up while every caller still compiles.
        /// </summary>
        public static string Camera => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.Camera");
        /// <summary>
        /// The getter re-runs Translate on each read. A caller that copies the result into a field
        /// or a label keeps the text from that moment, and only reading the property again picks up
        /// what Translate returns now.
        /// </summary>
        public static string WasherAdjust => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.WasherAdjust");
        /// <summary>
        /// Each property resolves only its own key, so the order of these declarations has no
        /// effect. Any single property can be added or removed without touching the others.
        /// </summary>
        public static string FormattedSecondStr => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.FormattedSecondStr");
        public static string RecordingHelp => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.RecordingHelp");
        public static string StorageArchiveParamsBtn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.StorageArchiveParamsBtn");
        public static string EmptyStorageArchiveParamsBtn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.EmptyStorageArchiveParamsBtn");
        public static string Videoserver => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.Videoserver");
        public static string VideoRegistratorWithLicense => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.VideoRegistratorWithLicense");
        public static string Doorphone => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.Doorphone");
        public static string AltStreamVideoLabel => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.AltStreamVideoLabel");
        /// <summary>
        /// A new string needs a getter of this same shape whose literal follows the
        /// namespace-class-property pattern. The compiler does not check that the literal matches
        /// the property name, so a copied line that still carries the previous key quietly returns
        /// the previous entry's text.
        /// </summary>
        public static string AttentionMdNotEnabledButRecordIsOn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.AttentionMdNotEnabledButRecordIsOn");
        public static string BrandNotSelected => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.BrandNotSelected");
        public static string CameraBuiltInMotionDetectorWarning => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraBuiltInMotionDetectorWarning");
        public static string CameraHelpTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelpTitle");
        public static string CameraSettingsChangeFailed => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraSettingsChangeFailed");
        public static string CameraSettingsIsChanged => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraSettingsIsChanged");
        public static string CannotTurnOffUseDeviceArchive => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CannotTurnOffUseDeviceArchive");
        public static string ChannelIsNotConfiguredError => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ChannelIsNotConfiguredError");
        public static string ChannelWasNotTestedAfterChangingSettings => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ChannelWasNotTestedAfterChangingSettings");
        public static string ClearSettingsButtonCaption => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ClearSettingsButtonCaption");
        public static string ClearSettingsButtonHint => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ClearSettingsButtonHint");
        public static string ClearSettingsDialogText => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ClearSettingsDialogText");
        public static string CriticalErrorDuringTesting => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CriticalErrorDuringTesting");
        /// <summary>
        /// No getter here supplies a fallback value or catches an exception. What a read yields for
        /// a key that has no entry is decided entirely inside Translate.
        /// </summary>
        public static string DefaultRtspTransport => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.DefaultRtspTransport");
        public static string DeviceAddressNotSpecified => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.DeviceAddressNotSpecified");
        public static string DeviceLoginNotSpecified => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.DeviceLoginNotSpecified");
        public static string DeviceRecorderModeIsOn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.DeviceRecorderModeIsOn");
        /// <summary>
        /// Short, generic names such as Error or Talk are still scoped by the full dotted key, so
        /// they do not clash with a same-named property in another string class. This one reads
        /// "Configurator.ChannelSettingsEditor.Error".
        /// </summary>
        public static string Error => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.Error");
        public static string FaceDetection => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.FaceDetection");
        public static string GeneralServerIsEmptyHelp => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.GeneralServerIsEmptyHelp");
        public static string IOTestingSubTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.IOTestingSubTitle");
        public static string IOTestingTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.IOTestingTitle");
        public static string IsOnlyRegistratorChannelConfirmation => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.IsOnlyRegistratorChannelConfirmation");
        public static string IsVideoServer => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.IsVideoServer");
        public static string IsVideoServerDVR => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.IsVideoServerDVR");
        public static string LicenseErrorForCurrentRegistratorsServer => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.LicenseErrorForCurrentRegistratorsServer");
        public static string MainStreamVideoLabel => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.MainStreamVideoLabel");
        public static string MobilePushScenarioActionHintCaption => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.MobilePushScenarioActionHintCaption");
        public static string MobilePushScenarioActionHintText => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.MobilePushScenarioActionHintText");
        public static string ModelNotSelected => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ModelNotSelected");
        public static string ModuleSettingsObligatory => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ModuleSettingsObligatory");
        public static string MotionDetectorCheckTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.MotionDetectorCheckTitle");
        public static string MotionObjectsIndexator => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.MotionObjectsIndexator");
        public static string ObjectMaxSizeSelectDialogTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ObjectMaxSizeSelectDialogTitle");
        public static string ObjectMinSizeSelectDialogTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ObjectMinSizeSelectDialogTitle");
        public static string PtzCheckTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.PtzCheckTitle");
        /// <summary>
        /// The key copies the property's spelling character for character. A rename of the property
        /// that is meant to keep showing the same text must leave the literal exactly as it is.
        /// </summary>
        public static string RecordBySheduleTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.RecordBySheduleTitle");
        public static string RecordBySheduleWndTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.RecordBySheduleWndTitle");
        public static string SDArchiveConcurrentAccessWarning => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.SDArchiveConcurrentAccessWarning");
        public static string ServerIsNotSelected => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ServerIsNotSelected");
        public static string SettingsButtonHint => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.SettingsButtonHint");
        public static string SettingsIsAppliedTitle => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.SettingsIsAppliedTitle");
        public static string SoundCodecDetecting => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.SoundCodecDetecting");
        public static string SoundTransmitTest => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.SoundTransmitTest");
        public static string Talk => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.Talk");
        /// <summary>
        /// The Tooltip-prefixed group, from here to TooltipWarningWrongResolutionOk, shares a
        /// prefix only in its names. Each entry still maps to its own flat key directly under
        /// ChannelSettingsEditor, with no nesting implied, so TooltipWarningIp reads
        /// "Configurator.ChannelSettingsEditor.TooltipWarningIp".
        /// </summary>
        public static string TooltipWarningBrandName => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningBrandName");
        public static string TooltipWarningCancelBtnWarningDlg => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningCancelBtnWarningDlg");
        public static string TooltipWarningCheckFormat => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningCheckFormat");
        public static string TooltipWarningDontShowAgaintCB => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningDontShowAgaintCB");
        public static string TooltipWarningDontShowAgaintTextDlg => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningDontShowAgaintTextDlg");
        public static string TooltipWarningIp => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningIp");
        public static string TooltipWarningModelName => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningModelName");
        public static string TooltipWarningOpenInBrowserLink => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningOpenInBrowserLink");
        public static string TooltipWarningTestAltStream => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningTestAltStream");
        public static string TooltipWarningTestBtn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningTestBtn");
        public static string TooltipWarningTestCancelFramesBtn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningTestCancelFramesBtn");
        public static string TooltipWarningTestDualstream => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningTestDualstream");
        public static string TooltipWarningTestFramesBtn => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningTestFramesBtn");
        public static string TooltipWarningTestMainStream => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningTestMainStream");
        public static string TooltipWarningWrongAlt => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningWrongAlt");
        public static string TooltipWarningWrongMain => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningWrongMain");
        public static string TooltipWarningWrongResolution => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningWrongResolution");
        public static string TooltipWarningWrongResolutionOk => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TooltipWarningWrongResolutionOk");
        public static string TypeNotSelected => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.TypeNotSelected");
        public static string UnsupportedCameraBrand => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UnsupportedCameraBrand");
        public static string UnsupportedCameraHint => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UnsupportedCameraHint");
        public static string UnsupportedCameraModel => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UnsupportedCameraModel");
        /// <summary>
        /// Paired entries such as UseDeviceArchiveDVR and UseDeviceArchiveDVRHint are two unrelated
        /// keys. Nothing here ties a hint to its label, so the caller decides which text goes
        /// where.
        /// </summary>
        public static string UseDeviceArchiveDVR => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UseDeviceArchiveDVR");
        public static string UseDeviceArchiveDVRHint => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UseDeviceArchiveDVRHint");
        public static string UseDeviceArchiveSD => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UseDeviceArchiveSD");
        public static string UseDeviceArchiveSDHint => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.UseDeviceArchiveSDHint");
        public static string VideoStreamAddionalOptions => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.VideoStreamAddionalOptions");
        public static string Washer => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.Washer");
        public static string WasherParametersAdjust => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.WasherParametersAdjust");
        public static string ZoneDefaultName => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.ZoneDefaultName");

        /// <summary>
        /// Puts the camera-help lines in a nested static class, which adds one more dotted segment
        /// to every key: namespace, outer class, inner class, property. Callers reach these as
        /// ChannelSettingsEditor.CameraHelp followed by the property name.
        /// </summary>
        public static class CameraHelp
        {
            /// <summary>
            /// Worked example: the nested class name is inserted before the property, giving
            /// "Configurator.ChannelSettingsEditor.CameraHelp.BrandHeader" rather than
            /// "Configurator.ChannelSettingsEditor.BrandHeader". Moving a property into or out of
            /// this class without editing its literal keeps the old key.
            /// </summary>
            public static string BrandHeader => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.BrandHeader");
            /// <summary>
            /// The numbered lines are separate keys, one per line of text, and the class offers no
            /// collection over them. Showing every brand line means reading BrandLine1 through
            /// BrandLine4 by name, and a fifth line would need its own property.
            /// </summary>
            public static string BrandLine1 => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.BrandLine1");
            public static string BrandLine2 => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.BrandLine2");
            public static string BrandLine3 => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.BrandLine3");
            public static string BrandLine4 => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.BrandLine4");
            /// <summary>
            /// ModelHeader begins a second group inside this class. It follows the same
            /// header-then-numbered-lines naming as the brand group, here with two lines instead of
            /// four.
            /// </summary>
            public static string ModelHeader => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.ModelHeader");
            public static string ModelLine1 => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.ModelLine1");
            /// <summary>
            /// Every property in both classes is getter-only with no setter. The text a caller sees
            /// can change only through what Translate returns for the fixed key.
            /// </summary>
            public static string ModelLine2 => LocalizationManager.Instance.Translate("Configurator.ChannelSettingsEditor.CameraHelp.ModelLine2");
        }
    }
}
