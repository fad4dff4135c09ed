namespace GUISDK.GuiEngine
{
    /// <summary>How the window presenter shows a view model.</summary>
    public class WindowPresenterOptions
    {
        public WindowPresenterOptions(bool modal, WindowBottomButtons bottomButtons = WindowBottomButtons.OkCancel, bool saveWindowPlacement = false)
        {
            Modal = modal;
            BottomButtons = bottomButtons;
            SaveWindowPlacement = saveWindowPlacement;
        }

        /// <summary>The call waits until the window is closed.</summary>
        public bool Modal { get; }

        public WindowBottomButtons BottomButtons { get; }

        /// <summary>The window comes back where and as large as the last one of its view model's type was left.</summary>
        public bool SaveWindowPlacement { get; }
    }
}
