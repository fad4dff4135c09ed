using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace GUISDK
{
    /// <summary>
    /// A tree view over a <see cref="TreeViewModel"/> root: the root's children are the top lines,
    /// and the nodes' expansion and selection follow their view models both ways.
    /// </summary>
    public class ExtendedTree : TreeView
    {
        private TreeViewModel _root;

        public ExtendedTree()
        {
            var template = new HierarchicalDataTemplate(typeof(TreeViewModel)) { ItemsSource = new Binding("Children") };
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            template.VisualTree = text;
            ItemTemplate = template;

            var container = new Style(typeof(TreeViewItem));
            container.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            container.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            container.Setters.Add(new Setter(VisibilityProperty, new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() }));
            ItemContainerStyle = container;

            ReCreateRootCollection();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        /// <summary>Raised when another node is selected: the node that lost the selection is removed, the new one added.</summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>The selected node.</summary>
        public new TreeViewModel SelectedItem
        {
            get { return base.SelectedItem as TreeViewModel; }
        }

        /// <summary>The control that shows the nodes' lines and raises <see cref="SelectionChanged"/>: the tree itself.</summary>
        public ExtendedTree GetItemsSelector()
        {
            return this;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                    e.OldValue == null ? new object[0] : new[] { e.OldValue },
                    e.NewValue == null ? new object[0] : new[] { e.NewValue }));
        }

        /// <summary>The hidden node whose children are the tree's top lines.</summary>
        public TreeViewModel GetRoot()
        {
            return _root;
        }

        /// <summary>The top of what the tree shows.</summary>
        public TreeViewModel TopVisibleNode
        {
            get { return _root; }
        }

        /// <summary>Starts the tree again with an empty root.</summary>
        public void ReCreateRootCollection()
        {
            _root = new TreeViewModel(TreeItemType.None) { IsExpanded = true };
            ItemsSource = _root.Children;
        }

        /// <summary>Called by the builders once the nodes are in: the top lines open.</summary>
        public void AfterInitializeTree()
        {
            foreach (var node in _root.Children)
                node.IsExpanded = true;
        }

        /// <summary>Opens (or closes) every node of the tree.</summary>
        public void ExpandAllTree(bool isExpanded)
        {
            _root.SetExpandRecursiveFromParent(isExpanded);
        }

        /// <summary>Selects the node and opens the nodes above it; scrolls to its line when asked and the line is made.</summary>
        public void SetSelectedNode(TreeViewModel node, bool scrollIntoView = true)
        {
            if (node == null)
                return;
            for (var parent = node.Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
            node.IsSelected = true;
            if (scrollIntoView)
                (FindContainer(this, node) as FrameworkElement)?.BringIntoView();
        }

        private static DependencyObject FindContainer(ItemsControl items, object node)
        {
            var container = items.ItemContainerGenerator.ContainerFromItem(node);
            if (container != null)
                return container;
            foreach (var item in items.Items)
            {
                var child = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                container = child == null ? null : FindContainer(child, node);
                if (container != null)
                    return container;
            }
            return null;
        }
    }
}
