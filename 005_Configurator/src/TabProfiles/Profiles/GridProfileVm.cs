/*
 * Edits one grid profile backed by a SecMap. It loads the channels and their grid indexes from
 * ProfilesProvider into an observable list and builds the three editor view models around it. The
 * tree and grid-type selectors get a read-only view of that list. The grid selector gets the list
 * itself and calls back here for moves and swaps. Channel changes go to both the provider and the
 * list; grid type and name changes go to the SecMap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;
using Gardalor.Config;

namespace Configurator.TabProfiles.Profiles
{
	internal class GridProfileVm : NamedEditableItemVm
	{
		public const GridTypes DefaultGridType = GridTypes._3x2;

		/// <summary>
		/// Number of grid slots; valid indexes run from 0 to 261.
		/// </summary>
		private const int MaxChannels = 262;

		public readonly SecMap SecMap;
		private readonly ProfilesProvider _profilesProvider;

		private readonly ObservableCollection<IndexToSecChannel> _indexToChannelVms;

		public GridProfileVm(SecMap secMap, ProfilesProvider profilesProvider) : base(secMap.Name)
		{
			SecMap = secMap;
			_profilesProvider = profilesProvider;
			if (GridTypeVm != null)
			{
				GridTypeVm.GridTypeChanged -= OnGridTypeChanged;
			}
			GridTypeVm = new GridTypeVm(secMap.GridType);
			GridTypeVm.GridTypeChanged += OnGridTypeChanged;
			_indexToChannelVms = new ObservableCollection<IndexToSecChannel>();
			var readonlyIndexToChannelVms = new ReadOnlyObservableCollection<IndexToSecChannel>(_indexToChannelVms);

			var checkedSecChannel = profilesProvider.GetCheckedSecChannelsWithIndexesBySecMapId(SecMap);
			foreach (var indexToSecChannel in checkedSecChannel)
			{
				_indexToChannelVms.Add(indexToSecChannel);
			}

			var secChannels = profilesProvider.GetAllowedSecChannels();
			var channelTreeSelectorVm = new ChannelsTreeSelectorVm(secChannels,
				profilesProvider.GetRootShellDescription(), readonlyIndexToChannelVms)
			{
				CheckChannel = OnCheckChannel,
				UncheckChannel = OnUncheckChannel
			};

			var gridTypes = new ObservableCollection<GridTypes>(GridTypesHelper.SortedGridTypes);
			var gridTypeSelectorVm = new GridTypeSelectorVm(GridTypeVm, gridTypes, readonlyIndexToChannelVms);

			// Receives this profile so that grid moves and swaps come back to MoveChannel and
			// SwapChannels.
			var channelsOnGridSelectorVm = new ChannelsOnGridSelectorVm(this, GridTypeVm, _indexToChannelVms);

			ProfileEditorVm = new ProfileEditorVm(channelTreeSelectorVm, gridTypeSelectorVm, channelsOnGridSelectorVm);
		}

		public GridTypeVm GridTypeVm
		{
			get { return NotifyPropertyGet(() => GridTypeVm); }
			set { NotifyPropertySet(() => GridTypeVm, value); }
		}

		public ProfileEditorVm ProfileEditorVm
		{
			get { return NotifyPropertyGet(() => ProfileEditorVm); }
			set { NotifyPropertySet(() => ProfileEditorVm, value); }
		}

		public void MoveChannel(int sourceIndex, int targetIndex)
		{
			// First throws InvalidOperationException when no channel sits at the source index.
			var movedChannel = _indexToChannelVms.First(x => x.Index == sourceIndex);
			_profilesProvider.MoveChannel(movedChannel.SecChannel.Id, SecMap, targetIndex);
			movedChannel.Index = targetIndex;
		}

		public void SwapChannels(int sourceIndex, int targetIndex)
		{
			var movedChannel = _indexToChannelVms.First(x => x.Index == sourceIndex);
			var targetChannel = _indexToChannelVms.First(x => x.Index == targetIndex);
			var sourceChannelId = movedChannel.SecChannel.Id;
			var targetChannelId = targetChannel.SecChannel.Id;
			// Each channel is sent with its new index: with channel A at 2 and B at 5, the
			// provider gets A with 5 and B with 2, and the local indexes are then exchanged the
			// same way.
			_profilesProvider.SwapChannel(sourceChannelId, targetIndex,
				targetChannelId, sourceIndex, SecMap);
			var movedIndex = movedChannel.Index;
			movedChannel.Index = targetChannel.Index;
			targetChannel.Index = movedIndex;
		}

		protected override void NotifyNameChanged(string newName)
		{
			// Null or empty names are not written to the SecMap.
			if (SecMap != null && !String.IsNullOrEmpty(newName))
			{
				SecMap.Name = newName;
			}
		}

		private void OnGridTypeChanged()
		{
			SecMap.GridType = GridTypeVm.GridType;
		}

		private void OnUncheckChannel(SecChannel secChannel)
		{
			// A channel that is not in the list is ignored, so a repeated uncheck changes nothing.
			var channel = _indexToChannelVms.FirstOrDefault(item => item.SecChannel.Id == secChannel.Id);
			if (channel == null)
			{
				return;
			}
			_indexToChannelVms.Remove(channel);
			_profilesProvider.RemoveChannelsFromMap(secChannel, SecMap);
		}

		private void OnCheckChannel(SecChannel secChannel)
		{
			// Takes the lowest free index: with 0, 1 and 3 in use, the new channel gets 2. When
			// all 262 slots are taken, nothing is added.
			for (var index = 0; index < MaxChannels; ++index)
			{
				var hasIndex = _indexToChannelVms.Any(item => item.Index == index);
				if (hasIndex)
				{
					continue;
				}
				var indexToSecChannel = new IndexToSecChannel(index, secChannel);
				_indexToChannelVms.Add(indexToSecChannel);
				_profilesProvider.AddChannelsToMap(secChannel, SecMap, index);
				break;
			}
		}
	}
}
