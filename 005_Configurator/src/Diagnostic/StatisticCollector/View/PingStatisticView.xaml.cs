/*
 * Code-behind for the ping statistics control. The constructor only loads its XAML through
 * InitializeComponent.
 */
namespace Configurator.Diagnostic.StatisticCollector.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PingStatisticView.xaml
    /// </summary>
    public partial class PingStatisticView : UserControl
    {
        public PingStatisticView()
        {
            InitializeComponent();
        }
    }
}
