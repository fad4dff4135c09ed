/*
 * Keeps one expand/collapse flag in step with the tree items returned by an IExpandedTreeBuilder.
 * The command pushes the chosen state down to every item. TreeItemOnExpandedChanged reads the
 * items back after a change and updates the flag only when they all agree. The flag starts as
 * true.
 */
using System.Linq;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.TabPermissions
{
	internal class ExpandedToggleButtonVm : BaseViewModel
	{
		private readonly IExpandedTreeBuilder _getTreeItems;

		public ExpandedToggleButtonVm(IExpandedTreeBuilder getTreeItems)
		{
			_getTreeItems = getTreeItems;
			AreAllElementsExpanded = true;
			ExpandAllCommand = new RelayCommand(ExpandAllAndSetCheckedState);
		}

		public bool AreAllElementsExpanded
		{
			get { return NotifyPropertyGet(() => AreAllElementsExpanded); }
			set { NotifyPropertySet(() => AreAllElementsExpanded, value); }
		}

		public ICommand ExpandAllCommand { get; set; }

		private void ExpandAllAndSetCheckedState(object expand)
		{
			ExpandAllTree(expand);
		}

		private void ExpandAllTree(object isExpanded)
		{
			// The flag is set before the empty check, so it changes even when there are no items;
			// a parameter that is not a bool throws here.
			AreAllElementsExpanded = (bool)isExpanded;
			var allChildren = _getTreeItems.GetCurrentPermission();
			if (allChildren.Count <= 0)
				return;
			foreach (var item in allChildren)
			{
				item.ExpandAll((bool) isExpanded);
			}
		}

		public void TreeItemOnExpandedChanged()
		{
			var allChildren = _getTreeItems.GetCurrentPermission();
			if (allChildren.Count == 0)
				return;
			// A mixed state leaves the flag unchanged; if every item reports both all expanded and
			// all collapsed, the result is false because that check comes last.
			bool areAllExpanded = true;
			bool areAllCollapsed = true;
			foreach (var item in allChildren)
			{
				areAllExpanded = areAllExpanded && item.AreAllExpanded();
				areAllCollapsed = areAllCollapsed && item.AreAllCollapsed();
			}
			if (areAllExpanded)
				AreAllElementsExpanded = true;
			if (areAllCollapsed)
				AreAllElementsExpanded = false;
		}
	}
}
