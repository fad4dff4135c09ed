/*
 * Code-behind of the camera binding table view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabServers.MultiServerInfo
{
	public partial class TableCamerasForMultiServer : UserControl
	{
		public TableCamerasForMultiServer()
		{
			this.InitializeComponent();
		}
	}
}
