using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI.ArchiveMarks;

namespace Gardalor.GUI.ArchiveMarks
{
    /// <summary>The operator's marks of the archive that a grid shows (none in the players).</summary>
    public interface IArchiveMarksController
    {
    }
}

namespace Gardalor.GUI
{
    /// <summary>Finds the cell of the grid that a menu was opened on.</summary>
    public interface IPlaceFinder
    {
        int PlaceIndex { get; }
    }

    /// <summary>Where a viewer's menu was opened: the archive time that the grid plays.</summary>
    public class GridMenuActionsInitParams
    {
        public GridMenuActionsInitParams(DateTime timeUtc)
        {
            TimeUtc = timeUtc;
        }

        public DateTime TimeUtc { get; private set; }
    }

    /// <summary>What a grid menu's action acts on: the cell it was opened on.</summary>
    public class GridMenuActionBehavior : IMenuActionBehavior
    {
        public GridMenuActionBehavior(IPlaceFinder placeFinder)
        {
            PlaceFinder = placeFinder;
        }

        public IPlaceFinder PlaceFinder { get; private set; }
    }

    /// <summary>
    /// The menus of an archive grid's cells: on a viewer, hide it, show another channel in its place, export the archive
    /// from the time played (when the program allows it); on an empty cell,
    /// show a channel there. Programs add their own items by overriding.
    /// </summary>
    public class ArchiveGridContextMenuCreator
    {
        private readonly IArchiveGrid _archiveGrid;
        private readonly IGridConfigsProvider _gridConfigsProvider;
        private readonly IGridsController _gridsController;
        private readonly IArchiveMarksController _archiveMarksController;
        private readonly GridInitParams _gridInitParams;

        public ArchiveGridContextMenuCreator(IArchiveGrid archiveGrid, IGridConfigsProvider gridConfigsProvider, IGridsController gridsController,
            IArchiveMarksController archiveMarksController, GridInitParams gridInitParams)
        {
            _archiveGrid = archiveGrid;
            _gridConfigsProvider = gridConfigsProvider;
            _gridsController = gridsController;
            _archiveMarksController = archiveMarksController;
            _gridInitParams = gridInitParams;
        }

        protected virtual bool IsFullscreenModeForbidden
        {
            get { return false; }
        }

        public virtual List<MenuAction> GetVideoViewerMenuActions(GridMenuActionsInitParams initParams, GridCellMode mode, Guid channelId,
            IChannelDescription secChannel, bool isDeviceArchive, IPlaceFinder placeFinder)
        {
            var behavior = new GridMenuActionBehavior(placeFinder);
            var actions = new List<MenuAction>
            {
                new MenuAction(0, 0, behavior) { Header = Localization.Strings.GUI.MonitoringGrid.HideChannelItem, Command = new RelayCommand(ActiveChannelHide) }
            };
            actions.AddRange(SwitchChannelActions(behavior, 1));
            var exportable = _archiveGrid as ArchiveGrid;
            if (_gridConfigsProvider.CanUseArchiveExport() && exportable != null && exportable.ArchiveExportable != null)
            {
                actions.Add(new MenuAction(2, 0, behavior)
                {
                    Header = Localization.Strings.GUI.MonitoringGrid.ExportArchiveItem,
                    Command = new RelayCommand(o => exportable.ArchiveExportable.StartArchiveExport(initParams.TimeUtc, channelId))
                });
            }
            return actions;
        }

        public virtual List<MenuAction> GetGridCellStubMenuActions(IPlaceFinder placeFinder)
        {
            return SwitchChannelActions(new GridMenuActionBehavior(placeFinder), 0);
        }

        /// <summary>Empties the cell of the action (a MenuAction).</summary>
        protected virtual void ActiveChannelHide(object menuAction)
        {
            var action = (MenuAction)menuAction;
            if (_gridsController.TryRemoveCellConfig(((GridMenuActionBehavior)action.Behavior).PlaceFinder.PlaceIndex))
                Redisplace();
        }

        /// <summary>Shows the channel of the action (a MenuAction with the channel's id) in its cell.</summary>
        protected virtual void ActiveChannelSwitchChannel(object menuAction)
        {
            var action = (MenuAction)menuAction;
            if (_gridsController.TryModifyCellConfig(((GridMenuActionBehavior)action.Behavior).PlaceFinder.PlaceIndex, GridCellMode.Archive, action.ChannelId) != null)
                Redisplace();
        }

        private List<MenuAction> SwitchChannelActions(GridMenuActionBehavior behavior, int group)
        {
            var root = _gridConfigsProvider.GetRootSecObjectDescription();
            if (root == null)
                return new List<MenuAction>();
            return root.GetAllChildrenChannelDescriptions().Select((channel, i) => new MenuAction(group, i, behavior)
            {
                Header = Localization.Strings.GUI.MonitoringGrid.SelectChannelItem + ": " + channel.Name,
                ChannelId = channel.Id,
                Command = new RelayCommand(ActiveChannelSwitchChannel)
            }).ToList();
        }

        private void Redisplace()
        {
            _gridsController.RaiseGridConfigChanged();
            var grid = _archiveGrid as ArchiveGrid;
            if (grid != null)
                grid.GridType = grid.GridType;
            _archiveGrid.FindFramesAndFragments(DateTime.Now.AddYears(-15));
        }
    }
}
