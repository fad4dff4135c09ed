using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;

namespace GUISDK
{
    /// <summary>
    /// Fills an <see cref="ExtendedTree"/> with the sites and channels under a root site (no check boxes) and keeps the
    /// line the user selected.
    /// </summary>
    public class ChannelsTreeBuilder
    {
        private readonly bool _hideEmptyObjects;
        private readonly bool _expandAll;

        /// <param name="hideEmptyObjects">Leave out the sites that hold no channel shown.</param>
        /// <param name="expandAll">Open every site.</param>
        public ChannelsTreeBuilder(bool hideEmptyObjects, bool expandAll)
        {
            _hideEmptyObjects = hideEmptyObjects;
            _expandAll = expandAll;
        }

        /// <summary>The selected line (a site or a channel); null while none is.</summary>
        public TreeViewModel SelectedItem { get; private set; }

        /// <summary>Builds the tree under the root site; only the channels in channelIds are shown (all when it is null).</summary>
        public void BuildChannelsTree(ExtendedTree tree, ISecObjectDescription root, ICollection<Guid> channelIds)
        {
            SelectedItem = null;
            tree.ReCreateRootCollection();
            var rootNode = CreateObjectNode(root, channelIds);
            if (rootNode != null)
                tree.GetRoot().Children.Add(rootNode);
            if (_expandAll)
                tree.ExpandAllTree(true);
            tree.AfterInitializeTree();
        }

        private ChannelTreeViewModel CreateObjectNode(ISecObjectDescription secObject, ICollection<Guid> channelIds)
        {
            var node = Track(new ChannelTreeViewModel(secObject, TreeItemType.Object));
            foreach (var child in secObject.ChildObject ?? new List<ISecObjectDescription>())
            {
                var childNode = CreateObjectNode(child, channelIds);
                if (childNode != null)
                    node.Children.Add(childNode);
            }
            foreach (var channel in (secObject.Channels ?? new List<IChannelDescription>()).Where(c => channelIds == null || channelIds.Contains(c.Id)))
                node.Children.Add(Track(new ChannelTreeViewModel(channel, TreeItemType.Channel)));
            return _hideEmptyObjects && node.Children.Count == 0 ? null : node;
        }

        private ChannelTreeViewModel Track(ChannelTreeViewModel node)
        {
            node.SelectionChanged += (n, isSelected) =>
            {
                if (isSelected)
                    SelectedItem = n;
                else if (SelectedItem == n)
                    SelectedItem = null;
            };
            return node;
        }
    }
}
