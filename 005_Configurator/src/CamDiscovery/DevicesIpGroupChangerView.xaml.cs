/*
 * Code-behind for a WPF user control; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Configurator.CamDiscovery
{
    public partial class DevicesIpGroupChangerView : UserControl
    {
        #region Constructors

        public DevicesIpGroupChangerView()
        {
            InitializeComponent();
        }

        #endregion // Constructors
    }
}
