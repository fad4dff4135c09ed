using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using GUISDK.Helpers;

namespace GUISDK
{
    /// <summary>
    /// A node of a tree shown by <see cref="ExtendedTree"/>: its name, kind, the object it stands
    /// for, its children (which get this node as their parent) and its context menu.
    /// </summary>
    public class TreeViewModel : BaseViewModel
    {
        public TreeViewModel(TreeItemType treeItemType)
        {
            TreeItemType = treeItemType;
            IsVisible = true;
            Children = new ObservableCollection<TreeViewModel>();
            Children.CollectionChanged += OnChildrenChanged;
            ContextMenuItems = new ObservableCollection<ContextMenuItem>();
        }

        public TreeItemType TreeItemType { get; }

        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            set { NotifyPropertySet(() => Name, value); }
        }

        /// <summary>The object of the model that the node stands for.</summary>
        public object ModelContent
        {
            get { return NotifyPropertyGet(() => ModelContent); }
            set { NotifyPropertySet(() => ModelContent, value); }
        }

        public TreeViewModel Parent { get; private set; }

        public ObservableCollection<TreeViewModel> Children { get; }

        public int ChildCount
        {
            get { return Children.Count; }
        }

        public ObservableCollection<ContextMenuItem> ContextMenuItems { get; set; }

        public bool IsExpanded
        {
            get { return NotifyPropertyGet(() => IsExpanded); }
            set { NotifyPropertySet(() => IsExpanded, value); }
        }

        /// <summary>False for a node that a filter hides.</summary>
        public bool IsVisible
        {
            get { return NotifyPropertyGet(() => IsVisible); }
            set { NotifyPropertySet(() => IsVisible, value); }
        }

        public bool IsSelected
        {
            get { return NotifyPropertyGet(() => IsSelected); }
            set
            {
                if (IsSelected == value)
                    return;
                NotifyPropertySet(() => IsSelected, value);
                SelectionChanged?.Invoke(this, value);
            }
        }

        /// <summary>Selects the node (or not), as the user does in the tree.</summary>
        public bool IsSelectedInEditor
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        /// <summary>Raised with the node when it is selected (true) or left (false).</summary>
        public event Action<TreeViewModel, bool> SelectionChanged;

        /// <summary>
        /// Runs the action on this node and every node below it: by recursion, or (not recursive) over the list of the nodes
        /// taken before the first action, so that the actions may change the tree.
        /// </summary>
        public void PerformActionOnNodes(Action<TreeViewModel> action, bool recursive = true)
        {
            if (!recursive)
            {
                var nodes = GetAllNodes().ToList();
                action(this);
                foreach (var node in nodes)
                    action(node);
                return;
            }
            action(this);
            foreach (var child in Children.ToList())
                child.PerformActionOnNodes(action);
        }

        /// <summary>The nodes below this one, depth first; only the visible ones, or only those under expanded nodes, when asked.</summary>
        public IEnumerable<TreeViewModel> GetAllNodes(bool onlyVisible = false, bool onlyExpanded = false)
        {
            foreach (var child in Children.ToList())
            {
                if (onlyVisible && !child.IsVisible)
                    continue;
                yield return child;
                if (onlyExpanded && !child.IsExpanded)
                    continue;
                foreach (var node in child.GetAllNodes(onlyVisible, onlyExpanded))
                    yield return node;
            }
        }

        /// <summary>The children that match, or all the nodes below that match when useRecursion is set.</summary>
        public IEnumerable<TreeViewModel> GetNodesByPredicate(Func<TreeViewModel, bool> predicate, bool useRecursion = false)
        {
            return (useRecursion ? GetAllNodes() : Children.ToList()).Where(predicate);
        }

        /// <summary>Expands or collapses this node and every node below it.</summary>
        public void SetExpandRecursiveFromParent(bool isExpanded)
        {
            PerformActionOnNodes(node => node.IsExpanded = isExpanded);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (TreeViewModel child in e.OldItems)
                    if (child.Parent == this)
                        child.Parent = null;
            if (e.NewItems != null)
                foreach (TreeViewModel child in e.NewItems)
                    child.Parent = this;
            OnPropertyChanged("ChildCount");
        }
    }
}
