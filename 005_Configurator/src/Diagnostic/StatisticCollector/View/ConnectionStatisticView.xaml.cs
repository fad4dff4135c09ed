/*
 * Code-behind for the connection statistics control. The constructor only loads its XAML through
 * InitializeComponent.
 */
namespace Configurator.Diagnostic.StatisticCollector.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConnectionStatisticView.xaml
    /// </summary>
    public partial class ConnectionStatisticView : UserControl
    {
        public ConnectionStatisticView()
        {
            InitializeComponent();
        }
    }
}
