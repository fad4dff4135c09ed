/*
 * Code-behind for the advanced log view; it only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Configurator.Diagnostic.LogVisualizer.View
{
    /// <summary>
    /// Interaction logic for AdvancedLogVisualizerView.xaml
    /// </summary>
    public partial class AdvancedLogVisualizerView : UserControl
    {
        public AdvancedLogVisualizerView()
        {
            InitializeComponent();
        }
    }
}
