/*
 * Main multi-camera view. It builds a Grids.DynamicGrid in the saved or default layout, fills one
 * ChannelContainer per tile with the channel saved for that tile, and hands the containers to a
 * ChannelContainerManager once the first layout pass has run. Choosing another layout in the grid
 * button clears the old grid and repeats the load. A container's full-screen or archive request
 * opens fullScreenDisplay and pauses every grid camera, and leaving full screen restarts them.
 * Most handlers catch exceptions and log them through SLogger instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolveTro;

namespace CameraView.MelneDor
{
    public partial class MultyPictureDisplay : UserControl
    {
        private ChannelContainer[] _cameras;

        private Grids.DynamicGrid _grid;
        private ChannelContainerManager _camerasManager;
        public MultyPictureDisplay()
        {
            InitializeComponent();
            // The saved grid type has to be loaded before Init reads ApplicationState.Grid1Config.
            ApplicationState.LoadGridType();
            Init();
        }

        public void Init()
        {
            try
            {
                _grid = new Grids.DynamicGrid();
                _grid.Rearranged += _grid_Rearranged;
                // A saved type that is not in GridTypesAllowedByDefault falls back to GridType6.
                if (Grids.GridTypesHelper.GridTypesAllowedByDefault.Contains(ApplicationState.Grid1Config.GridType))
                    _grid.SetGridType(ApplicationState.Grid1Config.GridType);
                else 
                    _grid.SetGridType(Grids.GridTypes.GridType6);
                LoadGrid();
            }
            catch(Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// _camerasManager is created only in LayoutRoot_LayoutUpdated, after the first layout pass
        /// that follows LoadGrid.
        /// </summary>
        void _grid_Rearranged(object sender, EventArgs e)
        {
            _camerasManager.UpdateCahnnelsWithDelay();
        }


        /// <summary>
        /// Detaches the old grid's handler and each container's callbacks before _grid and _cameras
        /// are replaced, so the old objects no longer call back into this view.
        /// </summary>
        private void ClearGrid()
        {
            try
            {
                if (_grid != null)
                {
                    _grid.ClearChildren();
                    _grid.Rearranged -= _grid_Rearranged;
                }
                if (_camerasManager != null)
                    _camerasManager.ClearAndStopTimers();
                foreach (var cam in _cameras)
                {
                    cam.FullScreenRequested = null;
                    cam.ArchiveRequested = null;
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        private void GridButton_GridSelected(object sender, Grids.GridSelectedEventAgrs args)
        {
            try
            {
                // Choosing the current type does nothing. Otherwise the selection index is reset
                // to -1, so LoadGrid marks no container as selected in the new layout.
                if (_grid.GridType == args.Grid.GridType)
                    return;
                ApplicationState.SelectedChannelNumber = -1;
                // ClearGrid must run while _grid still refers to the old grid, because it
                // unsubscribes from that instance.
                ClearGrid();
                _grid = args.Grid;
                _grid.Rearranged += _grid_Rearranged;
                ApplicationState.Grid1Config.GridType = _grid.GridType;
                ApplicationState.SaveGridConfig();
                LoadGrid();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        private void LoadGrid()
        {
            try
            {
                var melnedor = ApplicationState.MelneDor;
                if (melnedor == null)
                    return;
                var capacity = Grids.GridTypesHelper.TypeCapacity(_grid.GridType);
                _cameras = new ChannelContainer[capacity];
                var gridChannels = new Dictionary<int, Guid>();
                // On first load, cells 0 to 2 get the first available channels, or fewer if the
                // capacity or the channel list is smaller (capacity 1 fills only cell 0), and this
                // mapping is saved for the current grid type. Otherwise the saved mapping from
                // cell index to channel ID is used.
                if (ApplicationState.FirstTimeLoad)
                {
                    for (int i = 0; i < (capacity > 3 ? 3 : capacity) && i < melnedor.AvailableChannels.Count;i++ )
                        gridChannels[i] = melnedor.AvailableChannels[i].Id;
                    ApplicationState.Grid1Config.GridsChannels[_grid.GridType] = gridChannels;
                    ApplicationState.SaveGridConfig();
                }
                else
                {
                    gridChannels = ApplicationState.Grid1Config.GridsChannels[_grid.GridType];
                }
                for (int i = 0; i < _cameras.Length; i++)
                {
                    _cameras[i] = new ChannelContainer();
                    _grid.AddChild(_cameras[i],i);
                    _cameras[i].FullScreenRequested = cc_FullScreenRequested;
                    _cameras[i].ArchiveRequested = cc_ArchiveRequested;

                    // A cell that has no assigned channel, or whose saved channel ID is no longer
                    // among AvailableChannels, ends up with no description and its animation
                    // stopped.
                    if (!gridChannels.ContainsKey(i))
                    {
                        _cameras[i].StopAnimation();
                    }
                    else
                    {
                        var channel = gridChannels[i];
                        var description = melnedor.AvailableChannels.FirstOrDefault(c => c.Id == channel);
                        _cameras[i].Description = description;
                        if (description == null)
                            _cameras[i].StopAnimation();
                    }
                }
                // SelectedChannelNumber is used directly as an index into _cameras, so it must be
                // below the new capacity.
                if(ApplicationState.SelectedChannelNumber >= 0)
                    _cameras[ApplicationState.SelectedChannelNumber].Selected = true;
                LayoutRoot.Children.Clear();
                // The handler is attached before the grid is added, so the layout pass triggered
                // by adding the grid runs LayoutRoot_LayoutUpdated.
                LayoutRoot.LayoutUpdated += LayoutRoot_LayoutUpdated;
                LayoutRoot.Children.Add(_grid);
            }
            catch(Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        void LayoutRoot_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                var melnedor = ApplicationState.MelneDor;
                _camerasManager = new ChannelContainerManager();
                _camerasManager.AddCameras(_cameras);
                melnedor.UpdateCamerasWithDelay();
                _grid.UpdatePositions();
                // Unsubscribes itself, so the manager is created once per LoadGrid rather than on
                // every later layout pass.
                LayoutRoot.LayoutUpdated -= LayoutRoot_LayoutUpdated;
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        void cc_ArchiveRequested(object sender, EventArgs args)
        {
            try
            {
                var request = sender as ChannelContainer;
                if (request == null)
                    return;
                this.fullScreenDisplay.Show();
                // Passes a start time one minute before now in UTC, then pauses every grid camera
                // while the full-screen display is shown.
                this.fullScreenDisplay.StartArchiveFromMultiPicture(request, DateTime.UtcNow.AddMinutes(-1), 1.0, true);
                
                _camerasManager.PauseAllCameras();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        void cc_FullScreenRequested(object sender, EventArgs args)
        {
            try
            {
                var request = sender as ChannelContainer;
                if (request == null)
                    return;
                this.fullScreenDisplay.Show();
                this.fullScreenDisplay.StartVideo(request);

                _camerasManager.PauseAllCameras();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }
        
        void CommandButtonsPanel_OnSettingsClicked(object sender, EventArgs e)
        {
            try
            {
                var settingsControl = new CameraView.Controls.SettingsControl();
                settingsControl.Show();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }
        
        void FullScreenDisplay_OnExitFullscreen(object sender, EventArgs e)
        {
            // Reverses the PauseAllCameras call made when full-screen or archive playback was
            // opened.
            _camerasManager.RestartAllCameras();
        }

    }
}
