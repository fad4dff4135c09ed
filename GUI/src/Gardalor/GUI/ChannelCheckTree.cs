using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;

namespace Gardalor.GUI
{
    /// <summary>
    /// A check-box tree of the channels, laid out by their sites. Ticking a channel, or a site (all
    /// its enabled channels beneath), raises ChannelStateChanged for each channel whose state the
    /// user changed; a site shows ticked, unticked or mixed from its channels. Setting the states
    /// from code (Initialize, RefreshAllCheckBoxes) raises nothing.
    /// </summary>
    public class ChannelCheckTree : UserControl
    {
        public delegate void ChannelStateChangedEventHandler(object sender, ChannelStateChangedEventArgs e);

        public event ChannelStateChangedEventHandler ChannelStateChanged;

        private readonly TreeView _tree = new TreeView();
        private readonly Dictionary<Guid, CheckBox> _channelBoxes = new Dictionary<Guid, CheckBox>();
        private readonly List<CheckBox> _siteBoxes = new List<CheckBox>();

        public ChannelCheckTree()
        {
            Content = _tree;
        }

        /// <summary>
        /// Builds the tree of the channels that <paramref name="channelFilter"/> lets through (sites
        /// without such channels are left out), ticks those that <paramref name="isChecked"/> says,
        /// and selects the channel <paramref name="selectedChannelId"/> when it is in the tree.
        /// </summary>
        public void Initialize(ChannelsConfig channelsConfig, Func<Guid, bool> channelFilter, Func<Guid, bool> isChecked,
            Guid selectedChannelId = default(Guid))
        {
            Clear();
            if (channelsConfig?.RootSecObject == null)
                return;
            AddContent(_tree, channelsConfig.RootSecObject, channelFilter ?? (g => true), selectedChannelId);
            RefreshAllCheckBoxes(isChecked ?? (g => false));
        }

        public void Clear()
        {
            _tree.Items.Clear();
            _channelBoxes.Clear();
            _siteBoxes.Clear();
        }

        /// <summary>Ticks each channel as <paramref name="isChecked"/> says; the sites follow.</summary>
        public void RefreshAllCheckBoxes(Func<Guid, bool> isChecked)
        {
            foreach (var pair in _channelBoxes)
                pair.Value.IsChecked = isChecked(pair.Key);
            UpdateSites();
        }

        /// <summary>Lets the user change only the channels that <paramref name="isEnabled"/> allows; a site is enabled while one of its channels is.</summary>
        public void SetEnabledState(Func<Guid, bool> isEnabled)
        {
            foreach (var pair in _channelBoxes)
                pair.Value.IsEnabled = isEnabled(pair.Key);
            // Deepest sites first (they were added parent before child), so a parent sees its sub-sites' state.
            for (int i = _siteBoxes.Count - 1; i >= 0; i--)
                _siteBoxes[i].IsEnabled = ChildBoxes(_siteBoxes[i]).Any(b => b.IsEnabled);
        }

        private bool AddContent(ItemsControl parent, SecObject secObject, Func<Guid, bool> channelFilter, Guid selectedChannelId)
        {
            bool any = false;
            foreach (var child in secObject.childObjects)
            {
                var box = new CheckBox { Content = child.Name };
                var item = new TreeViewItem { Header = box, IsExpanded = true };
                box.Tag = item;
                box.Click += OnSiteClick;
                _siteBoxes.Add(box);
                if (AddContent(item, child, channelFilter, selectedChannelId))
                {
                    parent.Items.Add(item);
                    any = true;
                }
                else
                    _siteBoxes.Remove(box);
            }
            foreach (var channel in secObject.channels.Where(c => channelFilter(c.Id)))
            {
                var box = new CheckBox { Content = channel.Name, Tag = channel.Id };
                box.Click += OnChannelClick;
                _channelBoxes[channel.Id] = box;
                parent.Items.Add(new TreeViewItem { Header = box, IsSelected = channel.Id == selectedChannelId && selectedChannelId != Guid.Empty });
                any = true;
            }
            return any;
        }

        private static IEnumerable<CheckBox> ChildBoxes(CheckBox siteBox)
        {
            return ((TreeViewItem)siteBox.Tag).Items.OfType<TreeViewItem>().Select(i => (CheckBox)i.Header);
        }

        private IEnumerable<CheckBox> ChannelBoxesBeneath(CheckBox siteBox)
        {
            foreach (var box in ChildBoxes(siteBox))
            {
                if (box.Tag is Guid)
                    yield return box;
                else
                    foreach (var inner in ChannelBoxesBeneath(box))
                        yield return inner;
            }
        }

        private void UpdateSites()
        {
            for (int i = _siteBoxes.Count - 1; i >= 0; i--)
            {
                var states = ChildBoxes(_siteBoxes[i]).Select(b => b.IsChecked).ToList();
                _siteBoxes[i].IsChecked = states.All(s => s == true) ? true : states.All(s => s == false) ? false : (bool?)null;
            }
        }

        private void OnChannelClick(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            UpdateSites();
            ChannelStateChanged?.Invoke(this, new ChannelStateChangedEventArgs((Guid)box.Tag, box.IsChecked == true));
        }

        private void OnSiteClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = ((CheckBox)sender).IsChecked == true;
            foreach (var box in ChannelBoxesBeneath((CheckBox)sender).Where(b => b.IsEnabled && b.IsChecked != isChecked).ToList())
            {
                box.IsChecked = isChecked;
                ChannelStateChanged?.Invoke(this, new ChannelStateChangedEventArgs((Guid)box.Tag, isChecked));
            }
            UpdateSites();
        }
    }
}
