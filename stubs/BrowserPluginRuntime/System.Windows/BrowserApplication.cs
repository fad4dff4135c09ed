// Stand-in for what the browser plug-in runtime's System.Windows.Application has and WPF's
// lacks: RootVisual (the plug-in's area on the page; here the content of the main window) and
// UnhandledException with its arguments.
namespace System.Windows
{
    public class BrowserApplication : Application
    {
        public BrowserApplication()
        {
            DispatcherUnhandledException += (s, e) =>
            {
                var handler = UnhandledException;
                if (handler == null)
                    return;
                var args = new ApplicationUnhandledExceptionEventArgs(e.Exception, e.Handled);
                handler(this, args);
                e.Handled = args.Handled;
            };
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual
        {
            get { return MainWindow == null ? null : MainWindow.Content as UIElement; }
            set
            {
                if (MainWindow == null)
                    MainWindow = new Window();
                MainWindow.Content = value;
                MainWindow.Show();
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }
}
