using System.Windows.Controls;

namespace Configurator.Diagnostic.ConnectionStatus
{
    /// <summary>The status line of a camera's connection test (ConnectionStatusViewModel).</summary>
    public partial class ConnectionStatusView : UserControl
    {
        public ConnectionStatusView()
        {
            InitializeComponent();
        }
    }
}
