namespace GUISDK.GuiEngine
{
    /// <summary>The buttons under a presented view. OkCancelButtons and Default are OkCancel under other names.</summary>
    public enum WindowBottomButtons
    {
        OkCancel = 0,
        OkCancelButtons = OkCancel,
        Default = OkCancel,
        Ok = 1,
        /// <summary>The single button that closes the window (the servers tab's name for Ok).</summary>
        Close = Ok,
        None = 2,
        /// <summary>A single Cancel button (a window that only shows something, such as a help text).</summary>
        Cancel = 3,
        /// <summary>The view brings its own controls; the presenter adds only OK (closing the window cancels).</summary>
        Custom = 4
    }
}
