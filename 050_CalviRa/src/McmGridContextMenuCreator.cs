/*
 * Context menu builder for the MCM archive grid. It adds an "add MCM file" action to the video
 * viewer menu and to the empty cell menu, and forbids fullscreen mode. After the base class hides
 * a channel or switches one, it calls SetChannels on the external data with the channels now
 * displayed. In PlayerWindow that call, with reinit false, only raises ConfigChanged and does not
 * rebuild the grid.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.ArchiveMarks;
using Localization.Strings;

namespace CalviRa
{
    class McmGridContextMenuCreator : ArchiveGridContextMenuCreator
    {
        private readonly IMcmToolPanelExternalData _externalData;

        protected override bool IsFullscreenModeForbidden => true;

        /// <summary>
        /// Конструктор
        /// </summary>
        public McmGridContextMenuCreator(IArchiveGrid archiveGrid, IGridConfigsProvider gridConfigsProvider, IGridsController gridsController, 
            IMcmToolPanelExternalData externalData, GridInitParams gridInitParams)
            : base(archiveGrid, gridConfigsProvider, gridsController, null, gridInitParams)
        {
            // The external data is the window that owns the grid; PlayerWindow passes itself here.
            _externalData = externalData;
        }

        public override List<MenuAction> GetVideoViewerMenuActions(GridMenuActionsInitParams initParams, GridCellMode mode, 
            Guid channelId, IChannelDescription secChannel, bool isDeviceArchive, IPlaceFinder placeFinder)
        {
            // Both menus get the same extra action, added after the actions built by the base
            // class.
            var actions = base.GetVideoViewerMenuActions(initParams, mode, channelId, secChannel, isDeviceArchive, placeFinder);

            return AddMcmFileMenuActions(placeFinder, actions);
        }

        public override List<MenuAction> GetGridCellStubMenuActions(IPlaceFinder placeFinder)
        {
            var actions = base.GetGridCellStubMenuActions(placeFinder);

            return AddMcmFileMenuActions(placeFinder, actions);
        }

        protected override void ActiveChannelHide(object menuAction)
        {
            base.ActiveChannelHide(menuAction);

            // The displayed channels are read after the base call, so the list already reflects
            // the hide.
            _externalData.SetChannels(_externalData.GetDisplayedChannels(), false, false);
        }

        protected override void ActiveChannelSwitchChannel(object menuAction)
        {
            base.ActiveChannelSwitchChannel(menuAction);

            // Read after the switch, so the list holds the new channel in place of the old one.
            _externalData.SetChannels(_externalData.GetDisplayedChannels(), false, false);
        }

        private List<MenuAction> AddMcmFileMenuActions(IPlaceFinder placeFinder, List<MenuAction> menuActions)
        {
            // A new behavior and action are built on each call, so every opened menu has its own
            // action object appended to the list returned by the base class.
            var behavior = new GridMenuActionBehavior(placeFinder);
            var vReconnectMenuAction = new MenuAction(int.MaxValue - 1, -10, behavior)
            {
                Header = Localization.Strings.CalviRa.Main.AddMcmFile,
                Command = new RelayCommand(AddMcmAction)
            };

            menuActions.Add(vReconnectMenuAction);

            return menuActions;
        }

        /// <summary>
        /// Opens the file dialog in the external data; the argument of the command is not used.
        /// </summary>
        private void AddMcmAction(object obj)
        {
            _externalData.AddMcmFile();
        }
    }
}
