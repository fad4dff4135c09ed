/*
 * Code-behind for the server list control, which only loads its markup.
 */
using System.Windows.Controls;

namespace Configurator.TabServers.ListServers
{
	public partial class ServersList : UserControl
	{
		public ServersList()
		{
			InitializeComponent();
		}
	}
}
