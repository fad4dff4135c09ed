using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;

namespace GUISDK
{
    /// <summary>
    /// Fills an <see cref="ExtendedTree"/> with the sites and channels under a root site, each with a
    /// check box, and tells which channels are checked.
    /// </summary>
    public class CheckableChannelTreeBuilder : IDisposable
    {
        private readonly List<CheckableChannelTreeViewModel> _nodes = new List<CheckableChannelTreeViewModel>();
        private ExtendedTree _tree;

        /// <summary>A node's check box changed.</summary>
        public event Action<CheckableChannelTreeViewModel> CheckedStateChanged;

        /// <summary>A channel's line was selected.</summary>
        public event Action<CheckableChannelTreeViewModel> ChannelSelected;

        /// <summary>
        /// Builds the tree under the root site. Only the channels in channelsAllowedToSelect can be
        /// checked (all of them when it is null); expandAll opens every site.
        /// </summary>
        public void BuildChannelsTree(ExtendedTree tree, ISecObjectDescription root, ICollection<Guid> channelsAllowedToSelect = null, bool expandAll = false)
        {
            Clear();
            _tree = tree;
            tree.ReCreateRootCollection();
            var rootNode = CreateObjectNode(root, channelsAllowedToSelect, true);
            tree.GetRoot().Children.Add(rootNode);
            if (expandAll)
                ExpandAllTree(true);
            tree.AfterInitializeTree();
        }

        public void ExpandAllTree(bool isExpanded)
        {
            _tree?.GetRoot().SetExpandRecursiveFromParent(isExpanded);
        }

        /// <summary>Checks the channels with those ids and unchecks the others.</summary>
        public void SetCheckedChannelsByGuid(ICollection<Guid> channelIds)
        {
            foreach (var node in _nodes.Where(n => n.TreeItemType == TreeItemType.Channel && n.IsEnabled))
                node.IsChecked = channelIds != null && channelIds.Contains(node.Description.Id);
        }

        /// <summary>The checked nodes of the given kinds (of every kind when null).</summary>
        public List<CheckableChannelTreeViewModel> GetCheckedChannels(List<TreeItemType> treeItemTypes)
        {
            return _nodes.Where(n => n.IsChecked == true && (treeItemTypes == null || treeItemTypes.Contains(n.TreeItemType))).ToList();
        }

        /// <summary>The ids of the checked channels.</summary>
        public List<Guid> GetCheckedChannelsGuids()
        {
            return GetCheckedChannels(new List<TreeItemType> { TreeItemType.Channel }).Select(n => n.Description.Id).ToList();
        }

        public void Dispose()
        {
            Clear();
        }

        private CheckableChannelTreeViewModel CreateObjectNode(ISecObjectDescription secObject, ICollection<Guid> allowed, bool isRoot)
        {
            var node = Track(CreateNode(secObject, TreeItemType.Object, isRoot));
            node.IsEnabled = true;
            foreach (var child in secObject.ChildObject ?? new List<ISecObjectDescription>())
                node.Children.Add(CreateObjectNode(child, allowed, false));
            foreach (var channel in secObject.Channels ?? new List<IChannelDescription>())
            {
                var channelNode = Track(CreateNode(channel, TreeItemType.Channel, false));
                channelNode.IsEnabled = allowed == null || allowed.Contains(channel.Id);
                node.Children.Add(channelNode);
            }
            return node;
        }

        /// <summary>Makes the node of a site or a channel.</summary>
        protected virtual CheckableChannelTreeViewModel CreateNode(ISecObjectOrChanelDescription description, TreeItemType treeItemType, bool isRoot)
        {
            return new CheckableChannelTreeViewModel(description, treeItemType, isRoot);
        }

        private CheckableChannelTreeViewModel Track(CheckableChannelTreeViewModel node)
        {
            _nodes.Add(node);
            node.CheckedStateChanged += OnCheckedStateChanged;
            node.SelectionChanged += OnSelectionChanged;
            return node;
        }

        private void OnCheckedStateChanged(CheckableChannelTreeViewModel node)
        {
            CheckedStateChanged?.Invoke(node);
        }

        private void OnSelectionChanged(TreeViewModel node, bool isSelected)
        {
            var channel = node as CheckableChannelTreeViewModel;
            if (isSelected && channel != null && channel.TreeItemType == TreeItemType.Channel)
                ChannelSelected?.Invoke(channel);
        }

        private void Clear()
        {
            foreach (var node in _nodes)
            {
                node.CheckedStateChanged -= OnCheckedStateChanged;
                node.SelectionChanged -= OnSelectionChanged;
            }
            _nodes.Clear();
        }
    }
}
