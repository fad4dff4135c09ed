/*
 * A dialog for choosing a channel. It builds a tree of security objects and their channels from
 * ApplicationState.LtvGorizont, then selects the channel passed to the constructor and expands
 * every item above it. Selecting a channel item stops the previous preview stream, records the new
 * id in SelectedChannelId, and switches CcPreview to that channel through a private
 * ChannelContainerManager. Enter, a double click or OK closes the dialog with DialogResult true.
 * Every close stops the manager's timers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SolveTro;
using CameraView.MelneDor;

namespace CameraView.Controls
{
    public partial class SelectChannelWindow
    {
        private Guid _selectedChannelId;

        public Guid SelectedChannelId
        {
            get { return _selectedChannelId; }
        }

        private readonly ChannelContainerManager _cameraManager = new ChannelContainerManager();
        /// <summary>
        /// Only channel items are keys, so selecting a security-object item is ignored by
        /// channelItem_Selected.
        /// </summary>
        private readonly Dictionary<TreeViewItem, ChannelDescription> _tvItemToGuid = new Dictionary<TreeViewItem, ChannelDescription>();
        private readonly TreeView _tvRoot = new TreeView();
        /// <summary>
        /// Tick count of the previous left-button release on a channel item, used to detect double
        /// clicks.
        /// </summary>
        private int _lastClickTickCount;

        public SelectChannelWindow(Guid channelId)
        {
            InitializeComponent();

            CcPreview.PreviewMode = true;
            CcPreview.StopAnimation();

            // The preview control joins the manager before any channel is set, so ChangeChannel
            // can switch it later.
            _cameraManager.AddCamera(CcPreview);

            // This must be set before LoadChannelsTreeView, which compares each channel id against
            // it to find the item to preselect.
            _selectedChannelId = channelId;
            LoadChannelsTreeView();
        }

        private void LoadChannelsTreeView()
        {
            XmlSecObjectInfo secObjectRoot = ApplicationState.LtvGorizont.RootSecObject;
            AddTreeViewItem(secObjectRoot, TvRoot);
            _tvRoot.Focus();
        }

        private void AddTreeViewItem(XmlSecObjectInfo secObject, ItemsControl item)
        {
            // A plain TreeView has no header, so the name is applied only to the TreeViewItem
            // levels.
            var headeredItemsControl = item as HeaderedItemsControl;
            if (headeredItemsControl != null)
                headeredItemsControl.Header = secObject.Name;

            // Child security objects are added and filled recursively before this object's
            // channels, so they appear above the channels in the tree.
            foreach (var child in secObject.ChildSecObjects)
            {
                var i = new TreeViewItem();
                i.KeyDown += secObjectItem_KeyDown;
                // The item is attached to its parent before recursing, so the Parent chain exists
                // when a deeper channel expands its ancestors.
                item.Items.Add(i);
                AddTreeViewItem(child, i);
            }

            foreach (var channelId in secObject.ChildChannels)
            {
                TreeViewItem newItem = new TreeViewItem();
                newItem.MouseLeftButtonUp += channelItem_MouseLeftButtonUp;
                newItem.KeyUp += channelItem_KeyUp;
                newItem.Selected += channelItem_Selected;

                // Channel ids with no match in AvailableChannels are skipped and never appear in
                // the tree.
                ChannelDescription chann = ApplicationState.LtvGorizont.AvailableChannels.FirstOrDefault(c => c.Id == channelId);
                if (chann != null)
                {
                    newItem.Header = chann.Name;
                    item.Items.Add(newItem);
                    _tvItemToGuid[newItem] = chann;

                    // The walk up Parent expands every enclosing item. For example, a channel two
                    // levels deep expands both security objects above it.
                    if (chann.Id == _selectedChannelId)
                    {
                        newItem.IsSelected = true;
                        var parent = newItem.Parent as TreeViewItem;
                        while (parent != null)
                        {
                            parent.IsExpanded = true;
                            parent = parent.Parent as TreeViewItem;
                        }
                    }
                }
            }
        }

        private void channelItem_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter on a channel item accepts the dialog with the currently selected channel.
            if (e.Key == Key.Enter)
            {
                DialogResult = true;
            }
        }

        private void secObjectItem_KeyDown(object sender, KeyEventArgs e)
        {
            // expand/collapse selected channel object
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                var item = sender as TreeViewItem;
                // KeyDown bubbles through ancestor items, so only the selected item toggles; its
                // enclosing items stay as they are.
                if (item == null || !item.IsSelected)
                    return;

                item.IsExpanded = !item.IsExpanded;
            }
        }

        private void channelItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Two releases within 300 ms count as a double click. Releases at ticks 1000 and 1250
            // differ by 250 and close the dialog; releases at 1000 and 1400 differ by 400 and only
            // record the new time.
            if (Environment.TickCount - _lastClickTickCount < 300)
            {
                DialogResult = true;
            }

            _lastClickTickCount = Environment.TickCount;
        }

        private void channelItem_Selected(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            var manager = ApplicationState.LtvGorizont;
            // Selection is ignored for non-channel items and while no manager exists.
            if ((item == null) || (manager == null) || (!_tvItemToGuid.ContainsKey(item)))
                return;

            // The old channel's stream is stopped first, so it no longer feeds
            // CcPreview.SetPicture after the switch.
            if (CcPreview.Description != null)
            {
                manager.StopCamera(CcPreview.Description.Id, CcPreview.SetPicture);
            }

            // This is the value SelectedChannelId returns after the dialog closes.
            _selectedChannelId = _tvItemToGuid[item].Id;

            CcPreview.Description = _tvItemToGuid[item];
            _cameraManager.ChangeChannel(CcPreview, CcPreview.Description);

            CcPreview.EnablePreviewView();
            manager.UpdateCamerasWithDelay();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void SelectChannelWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // This runs on OK, Cancel and any other close, so the preview timers stop whatever the
            // result.
            _cameraManager.ClearAndStopTimers();
        }
    }
}
