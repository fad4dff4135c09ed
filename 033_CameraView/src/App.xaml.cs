/*
 * Hooks the startup and unhandled-exception events, then shows MainPage as the root visual. Every
 * unhandled exception is logged through SolveTro.SLogger. When a debugger is attached, an
 * ErrorWindow with the exception details also opens.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using CameraViewTest1;

namespace CameraView
{
    public partial class App
    {
        public App()
        {
            Startup += Application_Startup;
            UnhandledException += Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            RootVisual = new MainPage();
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            SolveTro.SLogger.LogException(e.ExceptionObject);

            if (Debugger.IsAttached)
            {
                e.Handled = true;
                ChildWindow errorWin = new ErrorWindow(e.ExceptionObject);
                errorWin.Show();
            }

            // This is set in every case, so no unhandled exception ends the application.
            e.Handled = true;
        }
    }
}
