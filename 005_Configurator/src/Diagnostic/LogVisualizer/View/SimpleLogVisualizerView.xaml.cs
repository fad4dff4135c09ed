/*
 * Code-behind for the simple log view; it only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Configurator.Diagnostic.LogVisualizer.View
{
    /// <summary>
    /// Interaction logic for SimpleLogVisualizerView.xaml
    /// </summary>
    public partial class SimpleLogVisualizerView : UserControl
    {
        public SimpleLogVisualizerView()
        {
            InitializeComponent();
        }
    }
}
