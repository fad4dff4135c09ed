using System;
using System.Linq;
using System.Windows.Controls;

namespace Gardalor.GUI
{
    /// <summary>Walks a tree built of TreeViewItems (the older configurator's camera tree).</summary>
    public static class TreeViewItemExtensions
    {
        /// <summary>Runs the action on the item and on every TreeViewItem below it.</summary>
        public static void ApplyActionToAllTreeHierarchy(this TreeViewItem item, Action<TreeViewItem> action)
        {
            action(item);
            foreach (var child in item.Items.OfType<TreeViewItem>())
                child.ApplyActionToAllTreeHierarchy(action);
        }
    }
}
