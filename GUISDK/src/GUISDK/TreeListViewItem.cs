using System.Windows;
using System.Windows.Controls;

namespace GUISDK
{
    /// <summary>A line of an <see cref="ExtendedTree"/> (its lines below it are lines of the same kind); Node is the line's node.</summary>
    public class TreeListViewItem : TreeViewItem
    {
        public TreeViewModel Node
        {
            get { return DataContext as TreeViewModel; }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }
    }
}
