/*
 * Code-behind for an IP changer view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Configurator.CamDiscovery.Views
{
    public partial class DevicesIpChangerView
    {
        public DevicesIpChangerView()
        {
            InitializeComponent();
        }
    }
}
