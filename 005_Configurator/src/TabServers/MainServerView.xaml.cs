namespace Configurator.TabServers
{
    /// <summary>
    /// Логика взаимодействия для MainServerView.xaml
    /// </summary>
    public partial class MainServerView
    {
        /// <summary>
        /// Host view; the wrapper sets its DataContext to MainServerVm after loading.
        /// </summary>
        public MainServerView()
        {
            InitializeComponent();
        }
    }
}
