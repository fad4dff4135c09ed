using System.Windows;
using Gardalor;

namespace OrionPlugin
{
    /// <summary>
    /// Логика взаимодействия для WindowPluginView.xaml
    /// </summary>
    public partial class WindowPluginView : Window
    {
        /// <summary>
        /// DataContext is a WindowPluginViewModel set by OrionEventProcessor.SetSettings.
        /// </summary>
        public WindowPluginView()
        {
            InitializeComponent();
        }
    }
}
