/*
 * Composes the profile editor's view model from three child view models: the channel tree
 * selector, the grid type selector and the channels-on-grid selector. All three are supplied to
 * the constructor, stored through the BaseViewModel helpers, and can be replaced later through
 * their setters.
 */
using GUISDK.Helpers;

namespace Configurator.TabProfiles.Profiles
{
	internal class ProfileEditorVm : BaseViewModel
	{
		public ProfileEditorVm(
			ChannelsTreeSelectorVm channelsTreeSelectorVm,
			GridTypeSelectorVm gridTypeSelectorVm,
			ChannelsOnGridSelectorVm channelsOnGridSelectorVm)
		{
			ChannelsTreeSelectorVm = channelsTreeSelectorVm;
			GridTypeSelectorVm = gridTypeSelectorVm;
			ChannelsOnGridSelectorVm = channelsOnGridSelectorVm;
		}

		public ChannelsTreeSelectorVm ChannelsTreeSelectorVm
		{
			get { return NotifyPropertyGet(() => ChannelsTreeSelectorVm); }
			set { NotifyPropertySet(() => ChannelsTreeSelectorVm, value); }
		}

		public GridTypeSelectorVm GridTypeSelectorVm
		{
			get { return NotifyPropertyGet(() => GridTypeSelectorVm); }
			set { NotifyPropertySet(() => GridTypeSelectorVm, value); }
		}

		public ChannelsOnGridSelectorVm ChannelsOnGridSelectorVm
		{
			get { return NotifyPropertyGet(() => ChannelsOnGridSelectorVm); }
			set { NotifyPropertySet(() => ChannelsOnGridSelectorVm, value); }
		}
	}
}
