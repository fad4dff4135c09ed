namespace Configurator.Common
{
    /// <summary>
    /// A wait dialog that the caller drives while it works: shown (with a number of steps and a message), moved on
    /// step by step, closed at the end. It runs no action of its own.
    /// </summary>
    public interface IWaitDialog
    {
        /// <summary>Shows the dialog; on top of all windows when topmost.</summary>
        void Show(bool topmost = false);

        /// <summary>Shows the dialog and prepares it for the given number of steps.</summary>
        void ShowAndRun(int stepsCount, string message, bool canCancel = false, string details = "");

        /// <summary>Sets the number of steps that follow and the message.</summary>
        void PrepareForLongOperations(int stepsCount, string message);

        /// <summary>Moves on to the next step, with its message.</summary>
        void StartLongOperation(string message);

        void Hide();

        void ReShow();

        void Close();
    }
}
