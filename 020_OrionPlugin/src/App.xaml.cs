using System.Windows;

namespace OrionPlugin
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// InitializeComponent loads App.xaml, whose resource dictionary is empty.
        /// </summary>
        public App()
        {
            InitializeComponent();
        }
    }
}
