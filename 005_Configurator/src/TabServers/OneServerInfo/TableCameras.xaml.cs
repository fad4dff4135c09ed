/*
 * Code-behind for the TableCameras control; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Localization;

namespace Configurator.TabServers.OneServerInfo
{
    /// <summary>
    /// Interaction logic for TableCameras.xaml
    /// </summary>
    public partial class TableCameras
    {
        public TableCameras()
        {
            InitializeComponent();
        }
    }
}
