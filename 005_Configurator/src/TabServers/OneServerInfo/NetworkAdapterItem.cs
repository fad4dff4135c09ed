/*
 * Bindable item for one entry of a network adapter address list, carrying the address text,
 * whether the entry is a header, and the command that applies the address.
 */
using System.Windows.Input;
using GUISDK.Helpers;

namespace Configurator.TabServers.OneServerInfo
{
	internal class NetworkAdapterItem : BaseViewModel
	{
		/// <summary>
		/// All three properties have private setters, so they are fixed here; the same command
		/// instance can be shared by every item in the list.
		/// </summary>
		public NetworkAdapterItem(string address, bool isHeader, ICommand setAdapterCommand)
		{
			Address = address;
			IsHeader = isHeader;
			SetAdapterAddressCommand = setAdapterCommand;
		}

		public string Address
		{
			get { return NotifyPropertyGet(() => Address); }
			private set { NotifyPropertySet(() => Address, value); }
		}

		public bool IsHeader
		{
			get { return NotifyPropertyGet(() => IsHeader); }
			private set { NotifyPropertySet(() => IsHeader, value); }
		}

		public ICommand SetAdapterAddressCommand
		{
			get { return NotifyPropertyGet(() => SetAdapterAddressCommand); }
			private set { NotifyPropertySet(() => SetAdapterAddressCommand, value); }
		}
	}
}
