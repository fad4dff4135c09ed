using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;
using ChannelsConfigEditorStrings = Localization.Strings.Configurator.ChannelsConfigEditor;

namespace Configurator.TabCameras
{
    /// <summary>
    /// A node of the configurator's camera tree: a site or a channel with its context menu, its validation state
    /// (shown as its icon) and whether it may be edited here.
    /// </summary>
    internal class ConfigureChannelsTreeViewModel : ChannelTreeViewModel
    {
        public ConfigureChannelsTreeViewModel(ISecObjectOrChanelDescription description, TreeItemType treeItemType)
            : base(description, treeItemType)
        {
            IsEditable = true;
        }

        public bool IsEditable
        {
            get { return NotifyPropertyGet(() => IsEditable); }
            set { NotifyPropertySet(() => IsEditable, value); }
        }

        /// <summary>The node's name is being typed.</summary>
        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }

        /// <summary>The state of the channel's settings that its icon shows.</summary>
        public ValidationStatus ValidationStatus
        {
            get { return NotifyPropertyGet(() => ValidationStatus); }
            private set { NotifyPropertySet(() => ValidationStatus, value); }
        }

        /// <summary>How deep the node is under the tree's root (the root's children: 1).</summary>
        public int NodeDepth
        {
            get
            {
                int depth = 0;
                for (var parent = Parent; parent != null; parent = parent.Parent)
                    depth++;
                return depth;
            }
        }

        public void RefreshVisualState(ValidationStatus status)
        {
            ValidationStatus = status;
        }

        /// <summary>Paste is offered only while the buffer holds something.</summary>
        public void UpdatePasteItemState(bool bufferIsEmpty)
        {
            foreach (var item in ContextMenuItems.Where(i => i.Action == ContextMenuAction.Paste))
                item.IsEnabled = !bufferIsEmpty;
        }
    }

    /// <summary>
    /// Builds the configurator's camera tree (sites and channels) in an ExtendedTree, each node with the context menu
    /// of what the user may do there (add, remove, copy, move, save and load channel settings …); a chosen menu action
    /// is raised as ContextMenuActionExecuted with its node.
    /// </summary>
    internal class ChannelsTreeBuilderWithEditingAndIcons : IDisposable
    {
        private readonly bool _canRemoveNodes;
        private readonly bool _canAddCameras;
        private readonly List<ConfigureChannelsTreeViewModel> _nodes = new List<ConfigureChannelsTreeViewModel>();
        private ExtendedTree _tree;

        public ChannelsTreeBuilderWithEditingAndIcons(bool canRemoveNodes, bool canAddCameras)
        {
            _canRemoveNodes = canRemoveNodes;
            _canAddCameras = canAddCameras;
            CanCurrentUserModifyChannelSettings = id => true;
        }

        public event Action<ContextMenuActionWithInitiator> ContextMenuActionExecuted;

        /// <summary>Whether the user may change the settings of a channel (its node is editable).</summary>
        public Func<Guid, bool> CanCurrentUserModifyChannelSettings { get; set; }

        public ChannelTreeViewModel TopVisibleNode
        {
            get { return _tree == null ? null : _tree.GetRoot().Children.FirstOrDefault() as ChannelTreeViewModel; }
        }

        public TreeViewModel SelectedItem
        {
            get { return _tree == null ? null : _nodes.FirstOrDefault(n => n.IsSelected); }
        }

        public void BuildChannelsTree(ExtendedTree tree, ISecObjectDescription root)
        {
            Clear();
            _tree = tree;
            tree.ReCreateRootCollection();
            var rootNode = InitializeObjectItem(root, null);
            tree.GetRoot().Children.Add(rootNode);
            BuildChildren(root, rootNode, null);
            rootNode.IsExpanded = true;
            tree.AfterInitializeTree();
        }

        /// <summary>Adds the sites and channels of root under target (skipping the ids in skip).</summary>
        public void BuildSubtree(ISecObjectDescription root, ConfigureChannelsTreeViewModel target, HashSet<Guid> skip)
        {
            BuildChildren(root, target, skip);
        }

        public ChannelTreeViewModel InitializeChannelItem(IChannelDescription channel, TreeViewModel parent)
        {
            var node = Track(new ConfigureChannelsTreeViewModel(channel, TreeItemType.Channel));
            node.IsEditable = CanCurrentUserModifyChannelSettings(channel.Id);
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.RenameMenuItem, ContextMenuAction.EditChannelSettings, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.CopyMenuItem, ContextMenuAction.Copy, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.CutMenuItem, ContextMenuAction.Cut, node, _canRemoveNodes));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.MoveUpMenuItem, ContextMenuAction.MoveUp, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.MoveDownMenuItem, ContextMenuAction.MoveDown, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.SaveChannelsConfigMenuItem, ContextMenuAction.SaveConfiguratorSettings, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.DeleteMenuItem, ContextMenuAction.DeleteChannelOrServerBinding, node, _canRemoveNodes));
            return node;
        }

        public ChannelTreeViewModel InitializeObjectItem(ISecObjectDescription secObject, TreeViewModel parent)
        {
            var node = Track(new ConfigureChannelsTreeViewModel(secObject, TreeItemType.Object));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.AddChannelMenuItem, ContextMenuAction.AddChannel, node, _canAddCameras));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.AddSecurityObjectMenuItem, ContextMenuAction.AddObject, node, _canAddCameras));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.RenameMenuItem, ContextMenuAction.EditChannelSettings, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.PasteMenuItem, ContextMenuAction.Paste, node, false));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.LoadChannelsConfigMenuItem, ContextMenuAction.PasteConfiguratorSettings, node, _canAddCameras));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.SaveChannelsConfigMenuItem, ContextMenuAction.SaveConfiguratorSettings, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.ExpandAllMenuItem, ContextMenuAction.ExpandTreeItemChildren, node));
            node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.CollapseAllMenuItem, ContextMenuAction.CollapseTreeItemChildren, node));
            if (parent != null)
            {
                node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.MoveUpMenuItem, ContextMenuAction.MoveUp, node));
                node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.MoveDownMenuItem, ContextMenuAction.MoveDown, node));
                node.ContextMenuItems.Add(Item(ChannelsConfigEditorStrings.DeleteMenuItem, ContextMenuAction.DeleteChannelOrServerBinding, node, _canRemoveNodes));
            }
            return node;
        }

        /// <summary>Sites stand before the channels among a site's children: a new site goes after the last site.</summary>
        public int GetInsertionPositionForChildSecObject(TreeViewModel parent)
        {
            if (parent == null)
                return 0;
            int position = 0;
            while (position < parent.Children.Count && parent.Children[position].TreeItemType == TreeItemType.Object)
                position++;
            return position;
        }

        public void SetSelectedNode(TreeViewModel node, bool scrollIntoView = true)
        {
            if (_tree != null)
                _tree.SetSelectedNode(node);
        }

        public void Dispose()
        {
            Clear();
            _tree = null;
        }

        private void BuildChildren(ISecObjectDescription secObject, TreeViewModel node, HashSet<Guid> skip)
        {
            foreach (var child in secObject.ChildObject ?? new List<ISecObjectDescription>())
            {
                if (skip != null && skip.Contains(child.Id))
                    continue;
                var childNode = InitializeObjectItem(child, node);
                node.Children.Insert(GetInsertionPositionForChildSecObject(node), childNode);
                BuildChildren(child, childNode, skip);
            }
            foreach (var channel in secObject.Channels ?? new List<IChannelDescription>())
            {
                if (skip != null && skip.Contains(channel.Id))
                    continue;
                node.Children.Add(InitializeChannelItem(channel, node));
            }
        }

        private ContextMenuItem Item(string header, ContextMenuAction action, ConfigureChannelsTreeViewModel node, bool enabled = true)
        {
            var item = ContextMenuItem.CreateContextMenuItem(header, action);
            item.IsEnabled = enabled;
            item.ActionExecuted += a => ContextMenuActionExecuted?.Invoke(new ContextMenuActionWithInitiator(a, node));
            return item;
        }

        private ConfigureChannelsTreeViewModel Track(ConfigureChannelsTreeViewModel node)
        {
            _nodes.Add(node);
            return node;
        }

        private void Clear()
        {
            _nodes.Clear();
        }
    }
}
