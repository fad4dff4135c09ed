/*
 * Window code-behind whose ShowWindow both opens the window the first time and reshows it later.
 */
namespace Configurator.OtrsMessenger
{
    using System.Windows;

    public partial class MessengerWindow : IMessengerWindow
    {
        private bool _isInitialized;

        public MessengerWindow()
        {
            InitializeComponent();
        }

        public void ShowWindow()
        {
            // Later calls only restore Visibility, and Activate then brings the window to the
            // front.
            if (_isInitialized)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Show();
            }

            Activate();
            _isInitialized = true;
        }
    }
}
