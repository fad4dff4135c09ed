using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Gardalor.Config;

namespace Gardalor.GUI
{
    // The archive grid of the client's players: its layout (GridConfig), what it asks of its program
    // (IGridConfigsProvider, IGridsController, IArchiveExportable) and the tool panel's view of the program.

    /// <summary>What a cell of a grid shows.</summary>
    public enum GridCellMode
    {
        RealTime = 0,
        Archive = 1
    }

    /// <summary>A cell of a grid: its place and the channel it shows.</summary>
    public class GridCellConfig
    {
        /// <summary>A cell of no place and no channel (a single viewer's state).</summary>
        public GridCellConfig()
        {
        }

        public GridCellConfig(int placeIndex, Guid channelId)
        {
            PlaceIndex = placeIndex;
            ChannelId = channelId;
        }

        public int PlaceIndex { get; private set; }

        public Guid ChannelId { get; set; }

        public GridCellMode Mode { get; set; }

        /// <summary>How the cell shows its channel (null: as the viewer does by default).</summary>
        public GUIChannelConfig ChannelConfig { get; set; }

        /// <summary>What a live viewer draws over the cell's video (null: the viewer's defaults).</summary>
        public RTViewerPlayParameters PlayParameters { get; set; }
    }

    /// <summary>A channel shown in a grid and its place.</summary>
    public class GridViewerInfo
    {
        public GridViewerInfo(int placeIndex, Guid channelId)
        {
            PlaceIndex = placeIndex;
            ChannelId = channelId;
        }

        public int PlaceIndex { get; private set; }

        public Guid ChannelId { get; private set; }
    }

    /// <summary>The layout of a grid and its cells, each layout keeping its own cells.</summary>
    public class GridConfig
    {
        private readonly Dictionary<GridTypes, Dictionary<int, GridCellConfig>> _cells = new Dictionary<GridTypes, Dictionary<int, GridCellConfig>>();

        public GridTypes GridType { get; set; }

        /// <summary>The cells of the layout by place (the dictionary itself: changes stay in the config).</summary>
        public Dictionary<int, GridCellConfig> GetCellConfigs(GridTypes gridType)
        {
            Dictionary<int, GridCellConfig> cells;
            if (!_cells.TryGetValue(gridType, out cells))
                _cells[gridType] = cells = new Dictionary<int, GridCellConfig>();
            return cells;
        }

        public GridCellConfig ModifyOrCreateCellConfig(int placeIndex, Guid channelId)
        {
            var cells = GetCellConfigs(GridType);
            GridCellConfig cell;
            if (cells.TryGetValue(placeIndex, out cell))
                cell.ChannelId = channelId;
            else
                cells[placeIndex] = cell = new GridCellConfig(placeIndex, channelId);
            return cell;
        }

        public bool RemoveCellConfig(int placeIndex)
        {
            return GetCellConfigs(GridType).Remove(placeIndex);
        }

        /// <summary>The channels of the current layout's cells, by place.</summary>
        public List<GridViewerInfo> GetViewersInfo()
        {
            return GetCellConfigs(GridType).Values.Where(c => c.ChannelId != Guid.Empty).OrderBy(c => c.PlaceIndex)
                .Select(c => new GridViewerInfo(c.PlaceIndex, c.ChannelId)).ToList();
        }
    }

    /// <summary>What a grid asks of the program that shows it.</summary>
    public interface IGridConfigsProvider
    {
        /// <summary>Seconds from the asked time to where playback starts (negative: before it).</summary>
        double ArchiveStartPlayOffsetSecs { get; }

        int MaxBufferedReadArchiveFrames { get; }

        bool IsArchiveForbidden(Guid channelId);

        bool CanUseArchiveExport();

        bool IsSoundReceivingEnabled(Guid channelId);

        IChannelDescription TryGetChannelDescription(Guid channelId);

        ISecObjectDescription GetRootSecObjectDescription();
    }

    /// <summary>Exports the archive that a grid plays.</summary>
    public interface IArchiveExportable
    {
        void StartArchiveExport(DateTime exportUtcTime, Guid selectedChannelId);

        /// <summary>Exports the channels that the grid shows.</summary>
        void StartArchiveExportWithChannelsAutoSelection(DateTime exportUtcTime);
    }

    /// <summary>Changes the cells of a grid's layout on the menu's demand.</summary>
    public interface IGridsController : IDisposable
    {
        GridCellConfig TryModifyCellConfig(int placeIndex, GridCellMode mode, Guid channelId);

        bool TryRemoveCellConfig(int placeIndex);

        void RaiseGridConfigChanged();
    }

    /// <summary>An alarm that a monitoring grid places in its alarm cell.</summary>
    public class AlarmInfo
    {
    }

    /// <summary>Where a grid started: the name of its view and its owner.</summary>
    public class GridInitParams
    {
        public GridInitParams(string viewName, object owner)
        {
            ViewName = viewName;
            Owner = owner;
        }

        public string ViewName { get; private set; }

        public object Owner { get; private set; }
    }

    /// <summary>The tool panel's view of the mouse over the program's grids.</summary>
    public interface IToolPanelMouseController
    {
        event Action OnGridMouseDown;

        event MouseEventHandler MouseOver;
    }

    /// <summary>The layouts that a program's grids may take.</summary>
    public interface IGridTypesController
    {
        event Action<IEnumerable<GridTypes>> GridTypesDisabledChanged;

        /// <summary>Raised after <see cref="SetGridType"/> changed the layout.</summary>
        event Action GridTypeChanged;

        /// <summary>Raised when the list of layouts on offer changed.</summary>
        event Action AvaliableGridTypesChanged;

        GridTypes CurrentGridType { get; }

        /// <summary>The layouts on offer.</summary>
        List<GridTypes> AvaliableGridTypes { get; }

        void SetGridType(GridTypes newGridType);

        void DisableGridTypesLessThenCurrentOrAll(GridTypes currentGridType, bool isDisableAll);
    }

    /// <summary>A program whose data the tool panel shows once the program has it.</summary>
    public interface IInitializableExternalData
    {
        event Action ExternalDataInitialized;
    }

    /// <summary>The program behind the tool panel's logo.</summary>
    public interface IPanelLogoExternalData
    {
        void ShowAboutWindow();
    }

    /// <summary>The archive intervals that a channel's viewers must not show.</summary>
    public interface IArchiveIntervalsProvider
    {
        bool IsArchiveForbidden(Guid channelId, DateTime timeUtc);
    }

    /// <summary>The archive intervals of a program without access rights (a player of files): none is forbidden.</summary>
    public class ForbiddenIntervalsProvider : IArchiveIntervalsProvider, IService
    {
        public bool IsArchiveForbidden(Guid channelId, DateTime timeUtc)
        {
            return false;
        }
    }

    /// <summary>What an archive export offers: the channels first chosen, the ones allowed, and with sound or not.</summary>
    public class GridArchiveExportParams
    {
        public GridArchiveExportParams(List<Guid> selectedChannels, List<Guid> allowedChannels, Dictionary<Guid, bool> soundChannels)
        {
            SelectedChannels = selectedChannels;
            AllowedChannels = allowedChannels;
            SoundChannels = soundChannels;
        }

        public List<Guid> SelectedChannels { get; private set; }

        public List<Guid> AllowedChannels { get; private set; }

        public Dictionary<Guid, bool> SoundChannels { get; private set; }
    }

    /// <summary>The player's archive reading settings.</summary>
    public static class PlayerSettings
    {
        /// <summary>Video frames read ahead of the picture shown.</summary>
        public static int GetMaxBufferedReadArchiveFrames()
        {
            return 50;
        }
    }
}
