/*
 * Hosts a fixed set of 262 ChannelGridPanel objects in ChGrid and shows channels on them from
 * IndexesToChannels, where each IndexToSecChannel puts a SecChannel at a panel index. Replacing
 * that collection or changing its items clears and fills panel channels. A grid type change
 * resizes the visible grid, updates the header and, when ProfileChanging allows it, pulls channels
 * from slots beyond the new capacity into free slots. Swaps from the drag-and-drop helper, from
 * OnDrop or from shrinking exchange channels between panels and raise the bubbling ChannelsSwaped
 * event with a SwapIndicesEventArgs, while clicks and selections report channel Ids through
 * SelectedChannelChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using GUISDK;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using Point = System.Windows.Point;

namespace Configurator.TabProfiles.Profiles
{
    internal partial class ChannelsGridWrapper
    {
        /// <summary>
        /// Defaults to GT_1x1; each change runs OnCurrentGridTypePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentGridTypeProperty = DependencyProperty.Register("CurrentGridType", typeof(GridTypes), typeof(ChannelsGridWrapper), new PropertyMetadata(GridTypes.GT_1x1, OnCurrentGridTypePropertyChanged));

        public static readonly DependencyProperty IndexesToChannelsProperty = DependencyProperty.Register(
            "IndexesToChannels", typeof (ObservableCollection<IndexToSecChannel>), typeof (ChannelsGridWrapper), new PropertyMetadata(new ObservableCollection<IndexToSecChannel>(), OnIndexesToChannelsPropertyChangedCallback));

        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(CommonConfig), typeof(ChannelsGridWrapper), new PropertyMetadata(null));

        public static readonly RoutedEvent ChannelsSwapedEvent = EventManager.RegisterRoutedEvent("ChannelsSwaped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ChannelsGridWrapper));
        /// <summary>
        /// Handles drag gestures and calls back into SwapChannelPanels and
        /// UnselectAllChannelGridPanels through the actions set in the constructor.
        /// </summary>
        private readonly ChannelsGridWrapperDragAndDropHelper _dragAndDropHelper;
        /// <summary>
        /// Maps a panel index to its panel; filled for keys 0 to 261 in the constructor and not
        /// changed afterwards, so any other index throws KeyNotFoundException in the lookups below.
        /// </summary>
        private readonly Dictionary<int, ChannelGridPanel> _indexedChannelGridPanels = new Dictionary<int, ChannelGridPanel>();
        /// <summary>
        /// Static, so it holds the collection last given to any wrapper.
        /// </summary>
        private static ObservableCollection<IndexToSecChannel> _indexToChannelVms;

        /// <summary>
        /// Height over width of a 16:9 frame, used to keep ProportionalGrid at that shape.
        /// </summary>
        private const double ProportionIndex = 9d/16;
        /// <summary>
        /// Number of panels created, searched and cleared by every loop here, whatever the grid
        /// type shows.
        /// </summary>
        private const int PanelsCount = 262;
        public ChannelsGridWrapper()
        {
            InitializeComponent();

            _dragAndDropHelper = new ChannelsGridWrapperDragAndDropHelper(this);
            _dragAndDropHelper.SwapChannelGridPanelsAction = SwapChannelPanels;
            _dragAndDropHelper.UnselectAllChannelGridPanelsAction = UnselectAllChannelGridPanels;

            // Each panel gets handlers for selection, mouse up and drag-over, and is placed in
            // ChGrid under the same index it has in the dictionary.
            for (int i = 0; i < PanelsCount; i++)
            {
                var panel = new ChannelGridPanel();
                panel.SelectionChanged += ChannelGridPanelOnSelectionChanged;
                _indexedChannelGridPanels[i] = panel;

                panel.MouseUp += ChannelGridPanelOnMouseUp;
                _indexedChannelGridPanels[i].DragOver += SelectChannelPanelUnderMouse;
                ChGrid.SetPanel(i, _indexedChannelGridPanels[i]);
            }
        }

        public event Action<Guid> SelectedChannelChanged;

        public GridTypes CurrentGridType
        {
            get { return (GridTypes)GetValue(CurrentGridTypeProperty); }
            set { SetValue(CurrentGridTypeProperty, value); }
        }

        public ObservableCollection<IndexToSecChannel> IndexesToChannels
        {
            get { return (ObservableCollection<IndexToSecChannel>)GetValue(IndexesToChannelsProperty); }
            set { SetValue(IndexesToChannelsProperty, value); }
        }

        public event RoutedEventHandler ChannelsSwaped
        {
            add { AddHandler(ChannelsSwapedEvent, value); }
            remove { RemoveHandler(ChannelsSwapedEvent, value); }
        }

        /// <summary>
        /// Selects only the panels whose channel Id equals guid, with selection events turned off
        /// so this does not report SelectedChannelChanged back to the caller; empty panels are
        /// deselected and skipped.
        /// </summary>
        public void SelectChannelOrObject(Guid guid)
        {
            for (int i = 0; i < PanelsCount; i++)
            {
                ChannelGridPanel channelGridPanel = _indexedChannelGridPanels[i];
                channelGridPanel.AllowRaiseSelectedEvent = false;

                if (channelGridPanel.Channel == null)
                {
                    channelGridPanel.IsSelected = false;
                    continue;
                }

                channelGridPanel.IsSelected = channelGridPanel.Channel.Id == guid;
                channelGridPanel.AllowRaiseSelectedEvent = true;
            }
        }

        /// <summary>
        /// Exchanges the channels of two panels and returns at once if both are empty. Both indexes
        /// are read before the channels move, and MoveTo is reported when the target was empty,
        /// Swap otherwise.
        /// </summary>
        public void SwapChannelPanels(ChannelGridPanel sourcePanel, ChannelGridPanel targetPanel)
        {
            if (sourcePanel.Channel == null && targetPanel.Channel == null)
            {
                return;
            }

            int targetIndex = GetChannelIndex(targetPanel);
            int sourceIndex = GetChannelIndex(sourcePanel);
            var swapMode = (targetPanel.Channel == null) ? SwapIndicesMode.MoveTo : SwapIndicesMode.Swap;

            SecChannel tempChannel = sourcePanel.Channel;
            sourcePanel.Channel = targetPanel.Channel;
            targetPanel.Channel = tempChannel;

            var swapIndexEventArgs = new SwapIndicesEventArgs(ChannelsSwapedEvent, sourceIndex, targetIndex, swapMode);
            // The source panel is selected before the event is raised, and every panel is
            // deselected after it.
            sourcePanel.IsSelected = true;
            RaiseEvent(swapIndexEventArgs);

            UnselectAllChannelGridPanels();
        }

        /// <summary>
        /// Shared by all wrappers: while true, a grid type change skips ShrinkFreeSpace. The
        /// callback resets it to true after each change, so it must be set false right before a
        /// change that should compact channels.
        /// </summary>
        public static bool ProfileChanging { get; set; } = true;

        private static void OnCurrentGridTypePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = dependencyObject as ChannelsGridWrapper;
            if (wrapper == null)
            {
                return;
            }

            var newGridType = eventArgs.NewValue;
            if (newGridType == null)
            {
                return;
            }

            var newValue = (GridTypes) newGridType;
            var oldGridType = eventArgs.OldValue;
            // Skipped for the first value and while ProfileChanging is true; only a drop in
            // capacity moves channels, so 9 to 4 compacts and 4 to 9 does not.
            if (oldGridType != null && !ProfileChanging)
            {
                int oldGridCapacity = ((GridTypes) oldGridType).TypeCapacity();
                int newGridCapacity = newValue.TypeCapacity();
                if (oldGridCapacity > newGridCapacity)
                {
                    wrapper.ShrinkFreeSpace(newGridCapacity, oldGridCapacity);
                }
            }

            wrapper.SetGridTypeInWrapperdChannelsGrid(newValue);
            wrapper.UpdateGridHeaderText();
            ProfileChanging = true;
        }

        /// <summary>
        /// Unhooks the old collection and clears its indexes from the panels, then hooks the new
        /// one and places each of its channels; a null value on either side is skipped.
        /// </summary>
        private static void OnIndexesToChannelsPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var wrapper = dependencyObject as ChannelsGridWrapper;
            if (wrapper == null)
            {
                return;
            }

            var oldIndexesToChannelsPropertyValue = (ObservableCollection<IndexToSecChannel>)args.OldValue;
            if (oldIndexesToChannelsPropertyValue != null)
            {
                oldIndexesToChannelsPropertyValue.CollectionChanged -= wrapper.OnIndexesToChannelsCollectionChanged;
                foreach (var indexedChannel in oldIndexesToChannelsPropertyValue)
                {
                    wrapper.RemoveChannelFromGrid(indexedChannel.Index);
                }
            }

            var newIndexesToChannelsPropertyValue = (ObservableCollection<IndexToSecChannel>)args.NewValue;
            if (newIndexesToChannelsPropertyValue != null)
            {
                newIndexesToChannelsPropertyValue.CollectionChanged += wrapper.OnIndexesToChannelsCollectionChanged;
                foreach (var indexedChannel in newIndexesToChannelsPropertyValue)
                {
                    wrapper.AddChannelOnGrid(indexedChannel.Index, indexedChannel.SecChannel);
                }
            }
            // Keeps the collection last given to any wrapper.
            _indexToChannelVms = newIndexesToChannelsPropertyValue;
        }

        /// <summary>
        /// Selects the clicked panel and, when it holds a channel, reports that channel's Id; an
        /// empty panel is selected without any report.
        /// </summary>
        private void ChannelGridPanelOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var channelGridPanel = sender as ChannelGridPanel;
            if (channelGridPanel == null)
            {
                return;
            }

            channelGridPanel.IsSelected = true;
            if (channelGridPanel.Channel != null)
            {
                SelectedChannelChanged?.Invoke(channelGridPanel.Channel.Id);
            }
        }

        /// <summary>
        /// Reports selections only, not deselections, and only for panels that hold a channel.
        /// </summary>
        private void ChannelGridPanelOnSelectionChanged(object sender, ChannelGridPanelSelectionChangedEventArgs args)
        {
            if (!args.IsSelected)
            {
                return;
            }

            if (args.ChannelGridPannel.Channel != null)
            {
                SelectedChannelChanged?.Invoke(args.ChannelGridPannel.Channel.Id);
            }
        }

        /// <summary>
        /// Old items are cleared before new ones are placed, so a Replace or Move at the same index
        /// keeps the new channel.
        /// </summary>
        private void OnIndexesToChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var oldItems = args.OldItems;
            if (oldItems != null)
            {
                foreach (var indexedChannel in oldItems.Cast<IndexToSecChannel>())
                {
                    RemoveChannelFromGrid(indexedChannel.Index);
                }
            }

            var newItems = args.NewItems;
            if (newItems != null)
            {
                foreach (var indexedChannel in newItems.Cast<IndexToSecChannel>())
                {
                    AddChannelOnGrid(indexedChannel.Index, indexedChannel.SecChannel);
                }
            }
        }

        private void UpdateGridHeaderText()
        {
            int gridCapacity = CurrentGridType.TypeCapacity();
            // The grid capacity fills the placeholder of the localized header format string.
            GridHeaderTextBlock.Text = string.Format(Strings.Configurator.MainMenu.Cameras, gridCapacity);
        }

        private void SetGridTypeInWrapperdChannelsGrid(GridTypes gridType)
        {
            ChGrid.GridType = gridType;
        }

        private void UnselectAllChannelGridPanels()
        {
            for (int i = 0; i < PanelsCount; i++)
            {
                _indexedChannelGridPanels[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Leaves the panel under the drag pointer as the only selected one, with its selection
        /// event held back so dragging reports no channel.
        /// </summary>
        private void SelectChannelPanelUnderMouse(object sender, DragEventArgs e)
        {
            UnselectAllChannelGridPanels();

            var targetChannel = AncestorHelper.FindAncestor<ChannelGridPanel>(e.OriginalSource as DependencyObject);
            if (targetChannel == null)
            {
                return;
            }

            targetChannel.AllowRaiseSelectedEvent = false;
            targetChannel.IsSelected = true;
            targetChannel.AllowRaiseSelectedEvent = true;
        }

        /// <summary>
        /// Index must be one of the keys 0 to 261.
        /// </summary>
        private void AddChannelOnGrid(int index, SecChannel channel)
        {
            _indexedChannelGridPanels[index].Channel = channel;
        }

        private void RemoveChannelFromGrid(int index)
        {
            _indexedChannelGridPanels[index].Channel = null;
        }

        /// <summary>
        /// Reverse lookup over all panels; returns 0 for null and also for a panel that is not in
        /// the dictionary, since the default pair has Key 0.
        /// </summary>
        private int GetChannelIndex(ChannelGridPanel channelGridPanel)
        {
            if (channelGridPanel == null)
            {
                return 0;
            }

            return _indexedChannelGridPanels.FirstOrDefault(x => Equals(x.Value, channelGridPanel)).Key;
        }

        /// <summary>
        /// Moves channels from slots the new grid no longer shows into empty visible slots, pairing
        /// both lists in index order. Example: capacity 9 to 4, empty slots 1 and 3, channels at 5,
        /// 7 and 8: 5 goes to 1, 7 goes to 3, and 8 stays where it is because no free slot is left.
        /// </summary>
        private void ShrinkFreeSpace(int newGridCapacity, int oldGridCapacity)
        {
            var freeSpaceIndexes = new List<int>();
            for (int i = 0; i < newGridCapacity; i++)
            {
                if (_indexedChannelGridPanels[i].Channel == null)
                {
                    freeSpaceIndexes.Add(i);
                }
            }

            var busyObjectIndexes = new List<int>();
            for (int i = newGridCapacity; i < oldGridCapacity; i++)
            {
                if (_indexedChannelGridPanels[i].Channel != null)
                {
                    busyObjectIndexes.Add(i);
                }
            }

            // No slot beyond the new capacity holds a channel, so there is nothing to move.
            if (!busyObjectIndexes.Any())
            {
                return;
            }

            // Channels that find no free slot stay beyond the new capacity.
            int numberOfSwap = Math.Min(freeSpaceIndexes.Count, busyObjectIndexes.Count);
            for (int i = 0; i < numberOfSwap; i++)
            {
                int freeIndex = freeSpaceIndexes[i];
                int busyIndex = busyObjectIndexes[i];
                ChannelGridPanel sourcePanel = _indexedChannelGridPanels[busyIndex];
                ChannelGridPanel targetPanel = _indexedChannelGridPanels[freeIndex];
                SwapChannelPanels(sourcePanel, targetPanel);
            }
        }

        /// <summary>
        /// Handles a channel dropped from the tree under the "chDef" data format: the tree item is
        /// checked first, and the channel moves only if it is already placed in this wrapper and
        /// the drop lands on a ChannelGridPanel.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("chDef"))
            {
                return;
            }

            var treeViewModel = e.Data.GetData("chDef") as CheckableChannelTreeViewModel;
            if (treeViewModel == null)
            {
                return;
            }

            // The nearest ContentControl ancestor must also be a ChannelGridPanel, which is
            // checked below, for the drop to move anything.
            var targetPanel = AncestorHelper.FindAncestor<ContentControl>((DependencyObject) e.OriginalSource);
            if (targetPanel == null)
            {
                return;
            }

            treeViewModel.IsChecked = true;

            // Looks up this wrapper's own collection; nothing happens if the dragged channel is not in it.
            var sourceIndexedChannel = IndexesToChannels?.SingleOrDefault(channelVm => channelVm.SecChannel.Id == treeViewModel.Description.Id);
            if (sourceIndexedChannel == null)
            {
                return;
            }
            int sourceIndex = sourceIndexedChannel.Index;
            ChannelGridPanel sourcePanel = _indexedChannelGridPanels[sourceIndex];
            var targetChannelGridPanel = targetPanel as ChannelGridPanel;
            if (targetChannelGridPanel == null)
            {
                return;
            }
            int targetIndex = GetChannelIndex(targetChannelGridPanel);
            // Same rule as SwapChannelPanels: MoveTo into an empty panel, Swap otherwise.
            var swapMode = (targetChannelGridPanel.Channel == null) ? SwapIndicesMode.MoveTo : SwapIndicesMode.Swap;
            SecChannel tempChannel = sourcePanel.Channel;
            sourcePanel.Channel = targetChannelGridPanel.Channel;
            targetChannelGridPanel.Channel = tempChannel;

            var swapIndexEventArgs = new SwapIndicesEventArgs(ChannelsSwapedEvent, sourceIndex, targetIndex, swapMode);
            RaiseEvent(swapIndexEventArgs);

            UnselectAllChannelGridPanels();
        }

        /// <summary>
        /// Fits ProportionalGrid into the space left after 10 px of width, and after Grid1, Grid2
        /// and 40 px of height, keeping 16:9. Example: 810 wide gives 800 and a 450 height; if only
        /// 300 is free, the height is 300 and the width is 300 / 0.5625 = 533.3.
        /// </summary>
        private void ChannelsGridWrapper_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = Math.Max(0, AllGrid.ActualWidth - 10);
            double height = Math.Max(0, AllGrid.ActualHeight - Grid2.ActualHeight - Grid1.ActualHeight - 40);

            double proportionalHeight = width * ProportionIndex;
            if (proportionalHeight > height)
            {
                ProportionalGrid.Height = height;
                ProportionalGrid.Width = height / ProportionIndex;
            }
            else
            {
                ProportionalGrid.Height = proportionalHeight;
                ProportionalGrid.Width = width;
            }
        }
    }
}
