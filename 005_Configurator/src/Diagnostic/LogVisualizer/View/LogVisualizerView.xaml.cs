using System.Windows.Controls;

namespace Configurator.Diagnostic.LogVisualizer.View
{
    /// <summary>The connection log of a camera (LogVisualizerViewModel): the streams and ports, and the raw log.</summary>
    public partial class LogVisualizerView : UserControl
    {
        public LogVisualizerView()
        {
            InitializeComponent();
        }
    }
}
