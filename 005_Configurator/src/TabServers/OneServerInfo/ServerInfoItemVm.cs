/*
 * Holds one read-only name and value pair for display; both are set once in the constructor
 * through private setters that raise change notifications.
 */
using GUISDK.Helpers;

namespace Configurator.TabServers.OneServerInfo
{
	internal class ServerInfoItemVm : BaseViewModel
	{
		public ServerInfoItemVm(string optionName, string optionValue)
		{
			OptionName = optionName;
			OptionValue = optionValue;
		}

		public string OptionName
		{
			get { return NotifyPropertyGet(() => OptionName); }
			private set { NotifyPropertySet(() => OptionName, value); }
		}

		public string OptionValue
		{
			get { return NotifyPropertyGet(() => OptionValue); }
			private set { NotifyPropertySet(() => OptionValue, value); }
		}
	}
}
