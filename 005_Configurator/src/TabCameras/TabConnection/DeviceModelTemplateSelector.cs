/*
 * Picks a combo box data template depending on where the entry is drawn: in the open drop-down
 * list or in the closed selection box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Configurator.TabCameras.TabConnection
{
	internal class DeviceModelTemplateSelector : DataTemplateSelector
	{
		public DataTemplate HeaderTemplate { get; set; }
		public DataTemplate RegularDropDownTemplate { get; set; }
		public DataTemplate RegularSelectedTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Entries that are not ComboboxDeviceItem always get the drop-down template.
			if (!(item is ComboboxDeviceItem))
				return RegularDropDownTemplate;
			var fromDropDown = false;
			// Walks up the visual tree from the container. Finding a ComboBoxItem ancestor means
			// the entry sits in the drop-down list, and reaching the root without one means it is
			// the selected-item display.
			while (container != null)
			{
				container = VisualTreeHelper.GetParent(container);
				if (container is ComboBoxItem)
				{
					fromDropDown = true;
					break;
				}
			}
			if (fromDropDown)
				return RegularDropDownTemplate;
			return RegularSelectedTemplate;
		}
	}
}
