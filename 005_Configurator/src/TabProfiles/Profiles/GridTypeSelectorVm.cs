/*
 * View model for the grid type selector. It holds the chosen grid type, the grid types offered for
 * selection, and a read-only view of the selected channels. The constructor supplies all three,
 * and each is stored through the BaseViewModel helpers.
 */
using System.Collections.ObjectModel;
using Gardalor.Config;
using GUISDK.Helpers;

namespace Configurator.TabProfiles.Profiles
{
	internal class GridTypeSelectorVm : BaseViewModel
	{
		public GridTypeSelectorVm(
			GridTypeVm selectedGridType,
			ObservableCollection<GridTypes> gridsSource,
			ReadOnlyObservableCollection<IndexToSecChannel> selectedChannels)
		{
			SelectedGridType = selectedGridType;
			GridsSource = gridsSource;
			SelectedChannels = selectedChannels;
		}

		public GridTypeVm SelectedGridType
		{
			get { return NotifyPropertyGet(() => SelectedGridType); }
			set { NotifyPropertySet(() => SelectedGridType, value); }
		}

		public ObservableCollection<GridTypes> GridsSource
		{
			get { return NotifyPropertyGet(() => GridsSource); }
			set { NotifyPropertySet(() => GridsSource, value); }
		}

		/// <summary>
		/// The read-only wrapper lets bound views observe channel changes but not add or remove
		/// channels through this property.
		/// </summary>
		public ReadOnlyObservableCollection<IndexToSecChannel> SelectedChannels
		{
			get { return NotifyPropertyGet(() => SelectedChannels); }
			set { NotifyPropertySet(() => SelectedChannels, value); }
		}
	}
}
