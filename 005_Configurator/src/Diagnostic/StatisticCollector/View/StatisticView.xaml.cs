/*
 * Code-behind for the overall statistics control. The constructor only loads its XAML through
 * InitializeComponent.
 */
namespace Configurator.Diagnostic.StatisticCollector.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StatisticView.xaml
    /// </summary>
    public partial class StatisticView : UserControl
    {
        public StatisticView()
        {
            InitializeComponent();
        }
    }
}
