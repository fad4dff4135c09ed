/*
 * Keeps the channel tree's check boxes in step with the profile's list of channels on the grid. It
 * builds the tree from the allowed channels and checks those already in the read-only index list.
 * Later user checks become CheckChannel or UncheckChannel callbacks, and the header shows the
 * current count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using GUISDK;
using GUISDK.Helpers;

namespace Configurator.TabProfiles.Profiles
{
	internal class ChannelsTreeSelectorVm : BaseViewModel
	{
		private readonly CheckableChannelTreeBuilder _treeBuilder;
		private readonly List<SecChannel> _allowedSecChannels;
		private readonly ISecObjectDescription _secObjectDescription;
		/// <summary>
		/// Read-only view of the owner's list, so its Count includes channels added through
		/// CheckChannel.
		/// </summary>
		private readonly ReadOnlyObservableCollection<IndexToSecChannel> _indexToSecChannels;

		public Action<SecChannel> CheckChannel, UncheckChannel;
		public event Action<Guid> ChannelSelected;

		public ChannelsTreeSelectorVm(List<SecChannel> allowedSecChannels,
			ISecObjectDescription secObjectDescription, ReadOnlyObservableCollection<IndexToSecChannel> indexToSecChannels)
		{
			_allowedSecChannels = allowedSecChannels;
			_secObjectDescription = secObjectDescription;
			_indexToSecChannels = indexToSecChannels;
			_treeBuilder = new CheckableChannelTreeBuilder();
			_treeBuilder.CheckedStateChanged += CheckedStateChanged;
			_treeBuilder.ChannelSelected += OnChannelSelected;
			UpdateHeaderText();
		}

		public string TreeHeader
		{
			get { return NotifyPropertyGet(() => TreeHeader); }
			set { NotifyPropertySet(() => TreeHeader, value); }
		}

		public void Build(ExtendedTree extendedTree)
		{
			// The handler is detached during the build so that restoring check marks for channels
			// already on the grid does not call CheckChannel and add them again.
			_treeBuilder.CheckedStateChanged -= CheckedStateChanged;
			var secId = _allowedSecChannels.Select(x => x.Id).ToList();
			_treeBuilder.BuildChannelsTree(extendedTree, _secObjectDescription, secId);
			var ids = _indexToSecChannels.Select(x => x.SecChannel.Id).ToList();
			_treeBuilder.SetCheckedChannelsByGuid(ids);
			_treeBuilder.CheckedStateChanged += CheckedStateChanged;
			UpdateHeaderText();
		}

		private void OnChannelSelected(CheckableChannelTreeViewModel checkableChannelTreeViewModel)
		{
			ChannelSelected?.Invoke(checkableChannelTreeViewModel.Description.Id);
		}

		private void CheckedStateChanged(CheckableChannelTreeViewModel treeViewModel)
		{
			try
			{
				if (treeViewModel.TreeItemType != TreeItemType.Channel)
				{
					return;
				}
				var checkingChannelId = treeViewModel.Description.Id;
				// First throws for a channel that is not in the allowed list; the catch below logs
				// it.
				var secChannel = _allowedSecChannels.First(x => x.Id == checkingChannelId);
				if (treeViewModel.IsChecked == true)
				{
					// When 262 channels are already present, the new check is reverted, no channel
					// is added and the header is not refreshed; the limit equals MaxChannels in
					// GridProfileVm.
					if (_indexToSecChannels.Count + 1 > 262)
					{
						treeViewModel.IsChecked = false;
						return;
					}
					CheckChannel?.Invoke(secChannel);
				}
				else
				{
					UncheckChannel?.Invoke(secChannel);
				}

				UpdateHeaderText();
			}
			catch (Exception ex)
			{
				// Every exception raised here is logged and not rethrown, so it does not propagate
				// out of the tree's event.
				Logger.KbcDebug(ex, "Error occurred while handled channel " +
					$"checked stage changed event, in {nameof(ChannelsTreeSelectorVm)}");
			}
		}

		private void UpdateHeaderText()
		{
			TreeHeader = String.Format(Localization.Strings.Configurator.MainMenu.Count, _indexToSecChannels.Count);
		}
	}
}
