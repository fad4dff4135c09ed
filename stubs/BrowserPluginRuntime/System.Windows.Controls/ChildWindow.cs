// Stand-in for the browser plug-in runtime's System.Windows.Controls.ChildWindow, which WPF
// lacks: a window over the application that Show opens without waiting, and that setting
// DialogResult closes.
namespace System.Windows.Controls
{
    public class ChildWindow : Window
    {
        private bool? _dialogResult;

        public ChildWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public new bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                Close();
            }
        }

        public new void Show()
        {
            var main = Application.Current == null ? null : Application.Current.MainWindow;
            if (main != null && main != this && main.IsLoaded)
                Owner = main;
            base.Show();
        }
    }
}
