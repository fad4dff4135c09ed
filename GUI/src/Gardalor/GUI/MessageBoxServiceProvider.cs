using GUISDK.Controls;

namespace Gardalor.GUI
{
    /// <summary>The questions that a view model asks the user in a message box.</summary>
    public interface IMessageBoxServiceProvider
    {
        /// <summary>True when the user answers yes.</summary>
        bool AskInfo(string question);
    }

    /// <summary>Asks in the program's styled message box, owned by the active window.</summary>
    public class MessageBoxServiceProvider : IMessageBoxServiceProvider
    {
        public bool AskInfo(string question)
        {
            return McMessageBox.ConfirmDlg(GUIcommon.FindActiveWindow(), question);
        }
    }
}
