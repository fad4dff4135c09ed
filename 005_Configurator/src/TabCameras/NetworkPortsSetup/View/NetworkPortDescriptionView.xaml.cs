/*
 * Provides the code-behind of a WPF user control that only loads its XAML-defined content through
 * InitializeComponent and adds no behaviour of its own.
 */
namespace Configurator.TabCameras.NetworkPortsSetup.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для NetworkPortDescriptionView.xaml
    /// </summary>
    public partial class NetworkPortDescriptionView : UserControl
    {
        public NetworkPortDescriptionView()
        {
            this.InitializeComponent();
        }
    }
}
