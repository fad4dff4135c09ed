/*
 * Code-behind for the proxy settings control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.BotService
{
	public partial class BotServiceProxySettingsView: UserControl
	{
		public BotServiceProxySettingsView()
		{
			InitializeComponent();
		}
	}
}
