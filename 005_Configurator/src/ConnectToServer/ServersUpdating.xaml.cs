/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using Configurator.ServerUpdate;
using System.Windows.Controls;

namespace Configurator.ConnectToServer
{
	public partial class ServersUpdating : UserControl
	{
		public ServersUpdating()
		{
			InitializeComponent();
		}
	}
}
