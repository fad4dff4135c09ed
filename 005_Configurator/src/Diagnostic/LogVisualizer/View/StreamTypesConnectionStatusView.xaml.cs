/*
 * Code-behind for the per-stream-type connection status view; it only loads its XAML layout via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Configurator.Diagnostic.LogVisualizer.View
{
    /// <summary>
    /// Interaction logic for StreamTypesConnectionStatusView.xaml
    /// </summary>
    public partial class StreamTypesConnectionStatusView : UserControl
    {
        public StreamTypesConnectionStatusView()
        {
            InitializeComponent();
        }
    }
}
