using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.GUI.Common.RealTimeFrameProvider;
using GUISDK.Themes;

namespace Gardalor.GUI
{
    /// <summary>A grid of archive viewers that a player shows.</summary>
    public interface IArchiveGrid : IDisposable
    {
        GridTypes GridType { get; set; }

        /// <summary>The cell at the place, or null when it shows no channel.</summary>
        GridCellConfig TryGetVideoViewerConfig(int placeIndex);

        IEnumerable<GridViewerInfo> GetViewersInfo();

        /// <summary>Finds the recorded archive of the cells' channels from the time on and plays it.</summary>
        void FindFramesAndFragments(DateTime fromTime);

        /// <summary>Places the channels of the config's cells, then calls back.</summary>
        void BulkDisplacement(GridConfig gridConfig, Action displaced);
    }

    /// <summary>
    /// The archive grid of the players: a viewer a cell of the layout, each playing its channel's archive from its
    /// first recorded fragment after the time searched (through the frame provider), with the channel's name and the
    /// time of the frame shown; a time line below the cells. A cell's context menu comes from the menu creator.
    /// </summary>
    public class ArchiveGrid : UserControl, IArchiveGrid
    {
        private readonly IGridConfigsProvider _gridConfigsProvider;
        private readonly IArchiveExportable _archiveExportable;
        private readonly IArchiveIntervalsProvider _archiveIntervalsProvider;
        private readonly RealTimeFrameProvider _frameProvider;
        private readonly VideoFrameExtractor _videoFrameExtractor;
        private readonly UniformGrid _cells = new UniformGrid();
        private readonly Slider _timeLine = new Slider { Margin = new Thickness(4) };
        private readonly List<ArchiveCell> _viewers = new List<ArchiveCell>();
        private GridConfig _gridConfig = new GridConfig();
        private GridTypes _gridType;
        private ArchiveGridContextMenuCreator _menuCreator;

        public ArchiveGrid(IGridConfigsProvider gridConfigsProvider, IArchiveExportable archiveExportable, IArchiveIntervalsProvider archiveIntervalsProvider,
            RealTimeFrameProvider frameProvider, VideoFrameExtractor videoFrameExtractor, bool isRealTime, bool isArchive)
        {
            _gridConfigsProvider = gridConfigsProvider;
            _archiveExportable = archiveExportable;
            _archiveIntervalsProvider = archiveIntervalsProvider;
            _frameProvider = frameProvider;
            _videoFrameExtractor = videoFrameExtractor;
            var panel = new DockPanel();
            DockPanel.SetDock(_timeLine, Dock.Bottom);
            panel.Children.Add(_timeLine);
            panel.Children.Add(_cells);
            Content = panel;
            PreviewMouseLeftButtonDown += (s, e) => GridClicked?.Invoke();
            _timeLine.PreviewMouseLeftButtonUp += (s, e) => FindFramesAndFragments(new DateTime((long)_timeLine.Value, DateTimeKind.Utc));
        }

        public event Action GridClicked;

        public IArchiveExportable ArchiveExportable
        {
            get { return _archiveExportable; }
        }

        public bool IsBlackStyle
        {
            get { return Background == Brushes.Black; }
            set { Background = value ? Brushes.Black : StyleDictionary.MainGrayBackgroundBrush; }
        }

        public GridTypes GridType
        {
            get { return _gridType; }
            set
            {
                _gridType = value;
                _gridConfig.GridType = value;
                Relayout();
            }
        }

        public void SetGridContextMenuCreator(ArchiveGridContextMenuCreator menuCreator)
        {
            _menuCreator = menuCreator;
        }

        public GridCellConfig TryGetVideoViewerConfig(int placeIndex)
        {
            GridCellConfig cell;
            return _gridConfig.GetCellConfigs(_gridType).TryGetValue(placeIndex, out cell) && cell.ChannelId != Guid.Empty ? cell : null;
        }

        public IEnumerable<GridViewerInfo> GetViewersInfo()
        {
            return _gridConfig.GetViewersInfo();
        }

        public void BulkDisplacement(GridConfig gridConfig, Action displaced)
        {
            _gridConfig = gridConfig;
            _gridType = gridConfig.GridType;
            Relayout();
            if (displaced != null)
                displaced();
        }

        /// <summary>Puts the time line back under the cells (it follows the window).</summary>
        public void UpdateSliderPlacement()
        {
            _timeLine.InvalidateArrange();
        }

        public void FindFramesAndFragments(DateTime fromTime)
        {
            DateTime fromUtc = fromTime.ToUniversalTime();
            DateTime? first = null, last = null;
            foreach (var viewer in _viewers)
            {
                viewer.Stop();
                if (viewer.Cell == null || viewer.Cell.Mode != GridCellMode.Archive || _gridConfigsProvider.IsArchiveForbidden(viewer.Cell.ChannelId))
                    continue;
                var fragments = _frameProvider.GetFragments(viewer.Cell.ChannelId, fromUtc, DateTime.UtcNow, 100000);
                if (fragments.Count == 0)
                    continue;
                DateTime start = fragments[0].begLink.timestmp;
                DateTime end = fragments[fragments.Count - 1].endLink.timestmp;
                first = first == null || start < first ? start : first;
                last = last == null || end > last ? end : last;
                viewer.Play(start > fromUtc ? start : fromUtc);
            }
            if (first != null)
            {
                _timeLine.Minimum = first.Value.Ticks;
                _timeLine.Maximum = last.Value.Ticks;
                _timeLine.Value = Math.Max(first.Value.Ticks, Math.Min(fromUtc.Ticks, last.Value.Ticks));
            }
        }

        private void Relayout()
        {
            foreach (var viewer in _viewers)
                viewer.Stop();
            _viewers.Clear();
            _cells.Children.Clear();
            int capacity = GridTypesHelper.TypeCapacity(_gridType);
            _cells.Columns = (int)Math.Ceiling(Math.Sqrt(Math.Max(capacity, 1)));
            var configs = _gridConfig.GetCellConfigs(_gridType);
            for (int place = 0; place < capacity; place++)
            {
                GridCellConfig cell;
                configs.TryGetValue(place, out cell);
                var viewer = new ArchiveCell(this, place, cell != null && cell.ChannelId != Guid.Empty ? cell : null);
                _viewers.Add(viewer);
                _cells.Children.Add(viewer);
            }
        }

        public void Dispose()
        {
            foreach (var viewer in _viewers)
                viewer.Stop();
            _viewers.Clear();
        }

        /// <summary>A viewer of the grid: the picture of its channel's archive, its name and the frame's time.</summary>
        private class ArchiveCell : Border, IArchiveFramesDistributor, IPlaceFinder
        {
            private readonly ArchiveGrid _grid;
            private readonly Image _picture = new Image { Stretch = Stretch.Uniform };
            private readonly TextBlock _title = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(4) };
            private IArchiveFramesReceiver _receiver;
            private volatile bool _stopped;

            public ArchiveCell(ArchiveGrid grid, int placeIndex, GridCellConfig cell)
            {
                _grid = grid;
                PlaceIndex = placeIndex;
                Cell = cell;
                BorderBrush = Brushes.DimGray;
                BorderThickness = new Thickness(1);
                var description = cell == null ? null : grid._gridConfigsProvider.TryGetChannelDescription(cell.ChannelId);
                _title.Text = description == null ? string.Empty : description.Name;
                var panel = new Grid();
                panel.Children.Add(_picture);
                panel.Children.Add(_title);
                Child = panel;
                ContextMenuOpening += OnContextMenuOpening;
                ContextMenu = new ContextMenu();
            }

            public int PlaceIndex { get; private set; }

            public GridCellConfig Cell { get; private set; }

            public void Play(DateTime fromUtc)
            {
                _stopped = false;
                _receiver = _grid._frameProvider.StartArchive(Cell.ChannelId, fromUtc, 1.0,
                    _grid._gridConfigsProvider.IsSoundReceivingEnabled(Cell.ChannelId), this, _grid._gridConfigsProvider.MaxBufferedReadArchiveFrames);
            }

            public void Stop()
            {
                _stopped = true;
                var receiver = _receiver;
                _receiver = null;
                if (receiver != null)
                    receiver.Dispose();
            }

            public bool Distribute(Guid channelId, ArchiveFrameData data)
            {
                if (_stopped)
                    return false;
                if (data.frame == null || !data.frame.FrameWrapper.IsVideoFrame())
                    return true;
                DateTime time = data.frame.FrameWrapper.TimeStamp;
                if (_grid._archiveIntervalsProvider != null && _grid._archiveIntervalsProvider.IsArchiveForbidden(channelId, time))
                    return true;
                BitmapSource picture = _grid._videoFrameExtractor.TryExtract(data.frame);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (picture != null)
                        _picture.Source = picture;
                    var description = _grid._gridConfigsProvider.TryGetChannelDescription(channelId);
                    _title.Text = (description == null ? string.Empty : description.Name) + "  " + time.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                    _grid._timeLine.Value = time.Ticks;
                }));
                return true;
            }

            private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
            {
                ContextMenu.Items.Clear();
                var creator = _grid._menuCreator;
                if (creator == null)
                {
                    e.Handled = true;
                    return;
                }
                var actions = Cell == null
                    ? creator.GetGridCellStubMenuActions(this)
                    : creator.GetVideoViewerMenuActions(new GridMenuActionsInitParams(new DateTime((long)_grid._timeLine.Value, DateTimeKind.Utc)),
                        Cell.Mode, Cell.ChannelId, _grid._gridConfigsProvider.TryGetChannelDescription(Cell.ChannelId), false, this);
                foreach (var group in actions.OrderBy(a => a.GroupIndex).ThenBy(a => a.ItemIndex).GroupBy(a => a.GroupIndex))
                {
                    if (ContextMenu.Items.Count > 0)
                        ContextMenu.Items.Add(new Separator());
                    foreach (var action in group)
                        ContextMenu.Items.Add(action);
                }
                if (ContextMenu.Items.Count == 0)
                    e.Handled = true;
            }
        }
    }
}
