/*
 * Code-behind for the bot user list control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.BotService
{
	public partial class BotUserList: UserControl
	{
		public BotUserList()
		{
			InitializeComponent();
		}
	}
}
