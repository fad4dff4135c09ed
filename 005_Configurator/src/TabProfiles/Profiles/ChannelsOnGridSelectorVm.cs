/*
 * Gives the grid view the shared grid type and the editable list of index-to-channel pairs. It
 * also provides a command that turns a grid swap event into a move or a swap on the owning
 * GridProfileVm.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GUISDK.Helpers;

namespace Configurator.TabProfiles.Profiles
{
	internal class ChannelsOnGridSelectorVm : BaseViewModel
	{
		/// <summary>
		/// The owning profile; it carries out the index changes and writes them to the provider.
		/// </summary>
		private readonly GridProfileVm _profileVm;
		public ChannelsOnGridSelectorVm(GridProfileVm profileVm, GridTypeVm gridTypeVm,
			ObservableCollection<IndexToSecChannel> indexToChannelVms)
		{
			_profileVm = profileVm;
			GridTypeVm = gridTypeVm;
			IndexToChannelVms = indexToChannelVms;
			SwapChannelsCommand = new RelayCommandWithArgs<SwapIndicesEventArgs>(SwapChannels);
		}

		public GridTypeVm GridTypeVm
		{
			get { return NotifyPropertyGet(() => GridTypeVm); }
			set { NotifyPropertySet(() => GridTypeVm, value); }
		}

		public ObservableCollection<IndexToSecChannel> IndexToChannelVms
		{
			get { return NotifyPropertyGet(() => IndexToChannelVms); }
			set { NotifyPropertySet(() => IndexToChannelVms, value); }
		}

		public ICommand SwapChannelsCommand { get; private set; }

		private void SwapChannels(SwapIndicesEventArgs eventArgs)
		{
			// MoveTo moves the source channel to the target slot, and Swap exchanges two occupied
			// slots; any other mode throws ArgumentOutOfRangeException.
			switch (eventArgs.IndicesMode)
			{
				case SwapIndicesMode.MoveTo:
					_profileVm.MoveChannel(eventArgs.SourceIndex, eventArgs.TargetIndex);
					return;
				case SwapIndicesMode.Swap:
					_profileVm.SwapChannels(eventArgs.SourceIndex, eventArgs.TargetIndex);
					return;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
