/*
 * View model for a bot service's name and info text, both kept in the BaseViewModel notifying
 * property store.
 */
using GUISDK.Helpers;

namespace Configurator.TabPermissions.BotService
{
	public class BotServiceInfoVm:BaseViewModel
	{
		public string Name
		{
			get { return NotifyPropertyGet(()=>Name); }
			set { NotifyPropertySet(()=>Name, value); }
		}

		public string Info
		{
			get { return NotifyPropertyGet(()=>Info); }
			set { NotifyPropertySet(()=>Info, value); }
		}
	}
}
