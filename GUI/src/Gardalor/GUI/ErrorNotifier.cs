using System;
using System.Windows;
using GUISDK.Controls;

namespace Gardalor.GUI
{
    /// <summary>Tells the user of an error (and logs it).</summary>
    public static class ErrorNotifier
    {
        public static void ShowError(string text)
        {
            Logger.LogError(text);
            McMessageBox.Show(AncestorHelperWindow(), text, GUIcommon.InformationTitle, McMessageBoxButton.Ok, MessageBoxType.Error);
        }

        private static Window AncestorHelperWindow()
        {
            return GUISDK.Helpers.AncestorHelper.FindActiveWindow() ?? Application.Current?.MainWindow;
        }
    }

    /// <summary>Logs the errors of the client's windows.</summary>
    public static class ErrorLogger
    {
        public static void LogException(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }

        public static void LogError(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }

        public static void Log(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }
    }

    /// <summary>Logs what is worth a warning.</summary>
    public static class LoggerExtensions
    {
        public static void Warn(Exception exception, string message)
        {
            Logger.LogInfo("Warning: " + message + ": " + exception);
        }
    }
}
