using System.Windows.Controls;

namespace Configurator.Diagnostic.LogVisualizer.View
{
    /// <summary>
    /// Interaction logic for PortCheckerView.xaml
    /// </summary>
    public partial class PortCheckerView : UserControl
    {
        /// <summary>
        /// Only loads the markup; this class holds no behaviour of its own.
        /// </summary>
        public PortCheckerView()
        {
            InitializeComponent();
        }
    }
}
