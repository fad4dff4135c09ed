/*
 * Holds one entry of a device combo box as a view model with change-notifying TypeId, Name and
 * ItemType, which can be set only through three factory methods. Brand and type headings carry
 * Guid.Empty, and only device entries carry a real type id.
 */
using System;
using GUISDK.Helpers;

namespace Configurator.TabCameras.TabConnection
{
	internal class ComboboxDeviceItem : BaseViewModel
	{
		public Guid TypeId
		{
			get { return NotifyPropertyGet(() => TypeId); }
			set { NotifyPropertySet(() => TypeId, value); }
		}

		public string Name
		{
			get { return NotifyPropertyGet(() => Name); }
			set { NotifyPropertySet(() => Name, value); }
		}

		public DeviceItemType ItemType
		{
			get { return NotifyPropertyGet(() => ItemType); }
			set { NotifyPropertySet(() => ItemType, value); }
		}

		/// <summary>
		/// Private, so entries are built only through the factories below.
		/// </summary>
		private ComboboxDeviceItem(Guid typeId, string name, DeviceItemType itemType)
		{
			TypeId = typeId;
			Name = name;
			ItemType = itemType;
		}

		public static ComboboxDeviceItem CreateDeviceItem(Guid typeId, string name, DeviceItemType itemType)
		{
			return new ComboboxDeviceItem(typeId, name, itemType);
		}

		public static ComboboxDeviceItem CreateBrandItem(string name)
		{
			// A brand heading has no type id and no item type, so it can be told apart from real
			// devices.
			return new ComboboxDeviceItem(Guid.Empty, name, DeviceItemType.None);
		}

		public static ComboboxDeviceItem CreateTypeItem(string name, DeviceItemType type)
		{
			return new ComboboxDeviceItem(Guid.Empty, name, type);
		}

		/// <summary>
		/// Returns Name, so the combo box shows the entry's name when no template applies.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
