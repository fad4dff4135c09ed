/*
 * Code-behind for a single statistic message control. The constructor only loads its XAML through
 * InitializeComponent.
 */
namespace Configurator.Diagnostic.StatisticCollector.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StatisticMessageView.xaml
    /// </summary>
    public partial class StatisticMessageView : UserControl
    {
        public StatisticMessageView()
        {
            InitializeComponent();
        }
    }
}
