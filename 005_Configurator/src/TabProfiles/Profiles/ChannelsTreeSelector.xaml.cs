/*
 * Code-behind for the channel tree. It builds the tree from its view model, relays channel
 * selection, and selects a node by channel id. It also starts a drag of a channel item with data
 * format "chDef". Dragging is armed by a left press over an item whose tree item type is Channel,
 * disarmed on release, and started on the first move past the system drag distance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GUISDK;
using GUISDK.Helpers;

namespace Configurator.TabProfiles.Profiles
{
	internal partial class ChannelsTreeSelector
	{
		private bool _dragAndDropStarted;
		private Point _dragChannelStartPoint;

		public ChannelsTreeSelector()
		{
			InitializeComponent();
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var channelsTreeSelectorVm = DataContext as ChannelsTreeSelectorVm;
			if (channelsTreeSelectorVm == null)
			{
				return;
			}
			// Build runs every time DataContext changes to a ChannelsTreeSelectorVm; any other
			// DataContext leaves the tree as it was.
			channelsTreeSelectorVm.Build(ChannelsTree);
			channelsTreeSelectorVm.ChannelSelected += OnChannelSelected;
		}

		private void OnChannelSelected(Guid channelOrObjectId)
		{
			ChannelSelected?.Invoke(channelOrObjectId);
		}

		public event Action<Guid> ChannelSelected;

		public void SelectChannelInTree(Guid channelId)
		{
			// Only the nodes returned for these flags are searched; the first one whose id matches
			// is selected, and with no match nothing changes.
			var allNodes = ChannelsTree.TopVisibleNode.GetAllNodes(onlyVisible: false, onlyExpanded: true);
			foreach (var channelNode in allNodes)
			{
				var treeNode = channelNode as CheckableChannelTreeViewModel;
				if (treeNode == null)
				{
					continue;
				}
				if (treeNode.Description.Id != channelId)
				{
					continue;
				}
				ChannelsTree.SetSelectedNode(channelNode);
				return;
			}
		}

		private void OnTreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Position relative to the root, so mouse move compares points in the same frame.
			_dragChannelStartPoint = e.GetPosition(null);
			_dragAndDropStarted = false;
			var treeViewItem = AncestorHelper.FindAncestor<TreeListViewItem>(e.OriginalSource as DependencyObject);
			if (treeViewItem == null)
			{
				return;
			}
			var channelTreeViewModel = treeViewItem.Node as CheckableChannelTreeViewModel;
			// Nodes of any other item type do not arm a drag, so only channels can be dragged out
			// of the tree.
			if (channelTreeViewModel != null &&
			    channelTreeViewModel.TreeItemType == TreeItemType.Channel)
			{
				_dragAndDropStarted = true;
			}
		}

		private void OnTreePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_dragAndDropStarted = false;
		}

		private void OnTreePreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (!_dragAndDropStarted)
			{
				return;
			}
			var mousePos = e.GetPosition(null);
			var diff = _dragChannelStartPoint - mousePos;
			var isPressed = e.LeftButton == MouseButtonState.Pressed;
			var isAboveMinimum = Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
			                     Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance;

			if (!isPressed || !isAboveMinimum)
			{
				return;
			}
			var listViewItem = AncestorHelper.FindAncestor<TreeListViewItem>(e.OriginalSource as DependencyObject);
			if (listViewItem == null)
			{
				return;
			}

			try
			{
				// An item whose DataContext is null makes the DataObject constructor throw
				// ArgumentNullException; the catch swallows it, so no drag starts.
				var dragData = new DataObject("chDef", listViewItem.DataContext);
				DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.Move);
			}
			catch (ArgumentNullException)
			{
			}
		}
	}
}
