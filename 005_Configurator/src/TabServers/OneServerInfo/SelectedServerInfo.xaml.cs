/*
 * Code-behind for the SelectedServerInfo user control; the constructor only loads its XAML layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using GUISDK.Helpers;

namespace Configurator.TabServers.OneServerInfo
{
    /// <summary>
    /// Interaction logic for SelectedServerInfo.xaml
    /// </summary>
    public partial class SelectedServerInfo : UserControl
    {
        public SelectedServerInfo()
        {
            InitializeComponent();
        }
    }
}
