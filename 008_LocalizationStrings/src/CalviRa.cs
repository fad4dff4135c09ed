namespace Localization.Strings
{
    /// <summary>
    /// All keys in this file begin with "CalviRa." and then the nested class and
    /// property names. The summaries give the key without that prefix.
    /// </summary>
    public static class CalviRa
    {
        /// <summary>
        /// Strings for Wpf project CalviRa for class FragmentsBar.
        /// </summary>
        public static class FragmentsBar
        {
            /// <summary>
            /// Key text is FragmentsBar.FramesExistsTooltip.
            /// </summary>
            public static string FramesExistsTooltip => LocalizationManager.Instance.Translate("CalviRa.FragmentsBar.FramesExistsTooltip");
            /// <summary>
            /// Key text is FragmentsBar.NoFramesTooltip.
            /// </summary>
            public static string NoFramesTooltip => LocalizationManager.Instance.Translate("CalviRa.FragmentsBar.NoFramesTooltip");
        }

        /// <summary>
        /// Strings for Wpf project CalviRa for class GotoDTForm.
        /// </summary>
        public static class GotoDTForm
        {
            /// <summary>
            /// Key text is GotoDTForm.Title.
            /// </summary>
            public static string Title => LocalizationManager.Instance.Translate("CalviRa.GotoDTForm.Title");
            /// <summary>
            /// Key text is GotoDTForm.Go.
            /// </summary>
            public static string Go => LocalizationManager.Instance.Translate("CalviRa.GotoDTForm.Go");
        }

        /// <summary>
        /// Strings for Wpf project CalviRa for class Main.
        /// </summary>
        public static class Main
        {
            /// <summary>
            /// Key text is Main.FileMenu.
            /// </summary>
            public static string FileMenu => LocalizationManager.Instance.Translate("CalviRa.Main.FileMenu");
            /// <summary>
            /// Key text is Main.OpenMenu.
            /// </summary>
            public static string OpenMenu => LocalizationManager.Instance.Translate("CalviRa.Main.OpenMenu");
            /// <summary>
            /// Key text is Main.CloseMenu.
            /// </summary>
            public static string CloseMenu => LocalizationManager.Instance.Translate("CalviRa.Main.CloseMenu");
            /// <summary>
            /// Key text is Main.SaveFrameMenu.
            /// </summary>
            public static string SaveFrameMenu => LocalizationManager.Instance.Translate("CalviRa.Main.SaveFrameMenu");
            /// <summary>
            /// Key text is Main.ExitMenu.
            /// </summary>
            public static string ExitMenu => LocalizationManager.Instance.Translate("CalviRa.Main.ExitMenu");
            /// <summary>
            /// Key text is Main.ViewMenu.
            /// </summary>
            public static string ViewMenu => LocalizationManager.Instance.Translate("CalviRa.Main.ViewMenu");
            /// <summary>
            /// Key text is Main.PlayMenu.
            /// </summary>
            public static string PlayMenu => LocalizationManager.Instance.Translate("CalviRa.Main.PlayMenu");
            /// <summary>
            /// Key text is Main.ForwardMenu.
            /// </summary>
            public static string ForwardMenu => LocalizationManager.Instance.Translate("CalviRa.Main.ForwardMenu");
            /// <summary>
            /// Key text is Main.BackwardMenu.
            /// </summary>
            public static string BackwardMenu => LocalizationManager.Instance.Translate("CalviRa.Main.BackwardMenu");
            /// <summary>
            /// Key text is Main.StopMenu.
            /// </summary>
            public static string StopMenu => LocalizationManager.Instance.Translate("CalviRa.Main.StopMenu");
            /// <summary>
            /// Key text is Main.FullscreenMenu.
            /// </summary>
            public static string FullscreenMenu => LocalizationManager.Instance.Translate("CalviRa.Main.FullscreenMenu");
            /// <summary>
            /// Key text is Main.GoTimeMenu.
            /// </summary>
            public static string GoTimeMenu => LocalizationManager.Instance.Translate("CalviRa.Main.GoTimeMenu");
            /// <summary>
            /// Key text is Main.SpeedMenu.
            /// </summary>
            public static string SpeedMenu => LocalizationManager.Instance.Translate("CalviRa.Main.SpeedMenu");
            /// <summary>
            /// Key text is Main.LowSpeedMenu.
            /// </summary>
            public static string LowSpeedMenu => LocalizationManager.Instance.Translate("CalviRa.Main.LowSpeedMenu");
            /// <summary>
            /// Key text is Main.NormalSpeedMenu.
            /// </summary>
            public static string NormalSpeedMenu => LocalizationManager.Instance.Translate("CalviRa.Main.NormalSpeedMenu");
            /// <summary>
            /// Key text is Main.HighSpeedMenu.
            /// </summary>
            public static string HighSpeedMenu => LocalizationManager.Instance.Translate("CalviRa.Main.HighSpeedMenu");
            /// <summary>
            /// Key text is Main.DrawMode.
            /// </summary>
            public static string DrawMode => LocalizationManager.Instance.Translate("CalviRa.Main.DrawMode");
            /// <summary>
            /// Key text is Main.DrawModeAuto.
            /// </summary>
            public static string DrawModeAuto => LocalizationManager.Instance.Translate("CalviRa.Main.DrawModeAuto");
            /// <summary>
            /// Key text is Main.DrawModeStreth.
            /// </summary>
            public static string DrawModeStreth => LocalizationManager.Instance.Translate("CalviRa.Main.DrawModeStreth");
            /// <summary>
            /// Key text is Main.DrawModeUniform.
            /// </summary>
            public static string DrawModeUniform => LocalizationManager.Instance.Translate("CalviRa.Main.DrawModeUniform");
            /// <summary>
            /// Key text is Main.ProgrammName.
            /// </summary>
            public static string ProgrammName => LocalizationManager.Instance.Translate("CalviRa.Main.ProgrammName");
            /// <summary>
            /// Key text is Main.SpeedTooltip.
            /// </summary>
            public static string SpeedTooltip => LocalizationManager.Instance.Translate("CalviRa.Main.SpeedTooltip");
            /// <summary>
            /// Key text is Main.FileOpenErrorCaption.
            /// </summary>
            public static string FileOpenErrorCaption => LocalizationManager.Instance.Translate("CalviRa.Main.FileOpenErrorCaption");
            /// <summary>
            /// Key text is Main.FileOpenErrorText.
            /// </summary>
            public static string FileOpenErrorText => LocalizationManager.Instance.Translate("CalviRa.Main.FileOpenErrorText");
            /// <summary>
            /// Key text is Main.FileCorruptedErrorText.
            /// </summary>
            public static string FileCorruptedErrorText => LocalizationManager.Instance.Translate("CalviRa.Main.FileCorruptedErrorText");
            /// <summary>
            /// Key text is Main.RotateMode.
            /// </summary>
            public static string RotateMode => LocalizationManager.Instance.Translate("CalviRa.Main.RotateMode");
            /// <summary>
            /// Key text is Main.RotateMode0.
            /// </summary>
            public static string RotateMode0 => LocalizationManager.Instance.Translate("CalviRa.Main.RotateMode0");
            /// <summary>
            /// Key text is Main.RotateMode90.
            /// </summary>
            public static string RotateMode90 => LocalizationManager.Instance.Translate("CalviRa.Main.RotateMode90");
            /// <summary>
            /// Key text is Main.RotateMode270.
            /// </summary>
            public static string RotateMode270 => LocalizationManager.Instance.Translate("CalviRa.Main.RotateMode270");
            /// <summary>
            /// Key text is Main.RotateMode180.
            /// </summary>
            public static string RotateMode180 => LocalizationManager.Instance.Translate("CalviRa.Main.RotateMode180");
            /// <summary>
            /// Key text is Main.AdvancedMenuItem.
            /// </summary>
            public static string AdvancedMenuItem => LocalizationManager.Instance.Translate("CalviRa.Main.AdvancedMenuItem");
            /// <summary>
            /// Key text is Main.UseAlternativeDecoder.
            /// </summary>
            public static string UseAlternativeDecoder => LocalizationManager.Instance.Translate("CalviRa.Main.UseAlternativeDecoder");
            /// <summary>
            /// Key text is Main.ExportToAvi.
            /// </summary>
            public static string ExportToAvi => LocalizationManager.Instance.Translate("CalviRa.Main.ExportToAvi");

            /// <summary>
            /// The properties from here on have no summaries, but they keep the same
            /// "CalviRa.Main." key prefix.
            /// </summary>
            public static string SelectFile => LocalizationManager.Instance.Translate("CalviRa.Main.SelectFile");

            /// <summary>
            /// DeleteMcmFile and AddMcmFile are separate keys for the two menu actions.
            /// </summary>
            public static string DeleteMcmFile => LocalizationManager.Instance.Translate("CalviRa.Main.DeleteMcmFile");

            public static string AddMcmFile => LocalizationManager.Instance.Translate("CalviRa.Main.AddMcmFile");

            /// <summary>
            /// This is the text shown when a channel appears more than once. The duplicate check
            /// happens in the caller.
            /// </summary>
            public static string DuplicateChannelFound => LocalizationManager.Instance.Translate("CalviRa.Main.DuplicateChannelFound");

            /// <summary>
            /// McmPlayerExit has its own key, separate from ExitMenu above, so the two can be
            /// translated differently.
            /// </summary>
            public static string McmPlayerExit => LocalizationManager.Instance.Translate("CalviRa.Main.McmPlayerExit");
        }

        /// <summary>
        /// Strings for Wpf project CalviRa for class PlayControl.
        /// </summary>
        public static class PlayControl
        {
            /// <summary>
            /// Key text is PlayControl.PlayBackTooltip.
            /// </summary>
            public static string PlayBackTooltip => LocalizationManager.Instance.Translate("CalviRa.PlayControl.PlayBackTooltip");
            /// <summary>
            /// Key text is PlayControl.PlayForwardTooltip.
            /// </summary>
            public static string PlayForwardTooltip => LocalizationManager.Instance.Translate("CalviRa.PlayControl.PlayForwardTooltip");
            /// <summary>
            /// Key text is PlayControl.StopTooltip.
            /// </summary>
            public static string StopTooltip => LocalizationManager.Instance.Translate("CalviRa.PlayControl.StopTooltip");
            /// <summary>
            /// Key text is PlayControl.PrevFrameTooltip.
            /// </summary>
            public static string PrevFrameTooltip => LocalizationManager.Instance.Translate("CalviRa.PlayControl.PrevFrameTooltip");
            /// <summary>
            /// Key text is PlayControl.NextFrameTooltip.
            /// </summary>
            public static string NextFrameTooltip => LocalizationManager.Instance.Translate("CalviRa.PlayControl.NextFrameTooltip");
        }

        /// <summary>
        /// Strings for Wpf project CalviRa for class VolumeControl.
        /// </summary>
        public static class VolumeControl
        {
            /// <summary>
            /// Key text is VolumeControl.VolumeBarTooltip.
            /// </summary>
            public static string VolumeBarTooltip => LocalizationManager.Instance.Translate("CalviRa.VolumeControl.VolumeBarTooltip");
        }
    }
}
