/*
 * Keeps the list of ChannelContainer tiles in the grid and ties each one to the
 * ApplicationState.LtvGorizont manager: it starts, stops and restarts feeds sized to each tile's
 * laid-out dimensions and records each tile's channel id in Grid1Config, which it then saves. Two
 * DispatcherTimers, started by AddCameras, AddCamera and StartArchive, poll UpdatePicture every 2
 * ms and UpdateStat every 2 s across all tiles. A third, one-shot timer batches size updates after
 * one second. Archive mode replaces the list with a single container, whose timeline bound changes
 * trigger fragment fetches. Tile clicks toggle a single selection, and channel requests either
 * switch a tile's feed or clear the tile.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CameraView.Controls.TimeLine;
using CameraView.Grids;
using SolveTro;
using System.Collections.Generic;

namespace CameraView.MelneDor
{
    public class ChannelContainerManager
    {
        public EventHandler FullScreenReuqested;
        public EventHandler ArchiveRequested;
        /// <summary>
        /// One-shot batching: each tick resizes all channels and then stops itself, so several
        /// UpdateCahnnelsWithDelay calls within one second lead to a single update.
        /// </summary>
        readonly DispatcherTimer _delayedUpdateTimer = new DispatcherTimer
                                                                {
                                                                    Interval = new TimeSpan(0, 0, 0, 0, 1000)
                                                                };
        /// <summary>
        /// Shared by both timer ticks as the loop index; each tick sets it to 0 before and after
        /// its loop.
        /// </summary>
        private int _lastCamera;

        public ChannelContainerManager()
        {
            _delayedUpdateTimer.Tick += (o, e) =>
                                            {
                                                UpdateCahnnelsSizes();
                                                _delayedUpdateTimer.Stop();
                                            };
        }

        readonly List<ChannelContainer> _cameras = new List<ChannelContainer>();

        private DispatcherTimer _updatePicturesDispatcherTimer;
        private DispatcherTimer _updateStatTimer;


        /// <summary>
        /// The timers start even when cameras is null, and then nothing is added. Containers
        /// already in the list are kept, and StartAllCameras restarts old and new ones alike.
        /// </summary>
        public void AddCameras(ChannelContainer[] cameras)
        {
            try
            {
                StartTimers();

                if (cameras == null)
                    return;

                _cameras.AddRange(cameras);

                StartAllCameras();
            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
                Console.WriteLine(exc);
            }
        }

        public void AddCamera(ChannelContainer channel)
        {
            try
            {
                StartTimers();
                _cameras.Add(channel);
                StartAllCameras();

            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
            }
        }

        /// <summary>
        /// Replaces the whole list with just the archive container. Unlike AddCamera it starts no
        /// timers and no feed; StartArchive does both.
        /// </summary>
        public void AddArchiveCamera(ChannelContainer archiveChannelContainer)
        {
            try
            {
                _cameras.Clear();
                _cameras.Add(archiveChannelContainer);

                archiveChannelContainer.ArchiveTimeLine.UpdateBuonds += ArchiveTimeLine_UpdateBuonds;
            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
            }
        }

        private void ArchiveTimeLine_UpdateBuonds(object source, UpdateBoundsEventArgs args)
        {
            if (_cameras == null || _cameras.Count < 1)
                return;

            // Only the first entry is used, which matches the single-container list that
            // AddArchiveCamera builds.
            var cc = _cameras[0];

            var manager = ApplicationState.LtvGorizont;
            manager.GetArchiveFragments(cc.Description.Id, cc.GotArciveFragments, args.FromTime, args.ToTime);
        }


        /// <summary>
        /// Requires the archive container to be in the list already, otherwise _cameras[0] throws.
        /// The window runs from two hours before to one hour after the start: a start of 12:00
        /// gives 10:00–13:00 with the cursor at 12:00.
        /// </summary>
        public void SetInitialArchiveBounds(DateTime startTime)
        {
            var fromTime = startTime.AddHours(-2);
            var toTime = startTime.AddHours(1);
            var cc = _cameras[0];
            cc.ArchiveTimeLine.SetBoundTimes(fromTime, toTime);
            cc.ArchiveTimeLine.SetCurrentTime(startTime);
            var manager = ApplicationState.LtvGorizont;
            manager.GetArchiveFragments(cc.Description.Id, cc.GotArciveFragments, fromTime, toTime);
        }

        public void StartArchive(DateTime startTime, double speed, bool isForward, bool oneFrameOnly)
        {
            // Throws unless exactly one container is present, which includes an empty list.
            if (_cameras.Count < 1 || _cameras.Count > 1)
                throw new Exception("More than one archive camera");
            var cc = _cameras[0];
            StartTimers();

            if (cc.Description == null)
                return;

            var manager = ApplicationState.LtvGorizont;
            if (manager == null)
                return;

            // Ends this container's current feed before the archive feed starts. The -= then +=
            // pair keeps exactly one click handler however often StartArchive is called.
            RemoveSetPictureHandler(cc);
            cc.MouseLeftButtonDown -= ChannelContainer_MouseLeftButtonDown;
            cc.MouseLeftButtonDown += ChannelContainer_MouseLeftButtonDown;

            // The frame size passed is the laid-out size that FindWidth and FindHeight find for
            // the container or its nearest sized ancestor.
            manager.StartArchive(cc.Description.Id, cc.SetPicture, cc.SetSoundFrame, startTime, speed, isForward, oneFrameOnly, FindWidth(cc), FindHeight(cc), ApplicationState.IsSoundOn);
        }

        public void UpdateCahnnelsSizes()
        {
            var manager = ApplicationState.LtvGorizont;
            if (manager == null)
                return;

            foreach (var cameraItem in _cameras)
            {
                // The slot number comes from the grid type and the container. A container without
                // a Description loses its slot in the saved map for the current grid type.
                var channelNumber = GridTypesHelper.GetNumber(ApplicationState.Grid1Config.GridType, cameraItem);
                if (cameraItem == null || cameraItem.Description == null)
                {
                    ApplicationState.Grid1Config.GridsChannels[ApplicationState.Grid1Config.GridType].Remove(channelNumber);
                    continue;
                }

                var width = FindWidth(cameraItem);
                var height = FindHeight(cameraItem);

                // The resolution follows the current layout. The slot-to-channel map is updated
                // for each tile, and the config is saved once after the loop.
                manager.UpdateCameraResolution(cameraItem.Description.Id, cameraItem.SetPicture, width, height);

                //запоминаем текущий канал
                ApplicationState.Grid1Config.GridsChannels[ApplicationState.Grid1Config.GridType][channelNumber] = cameraItem.Description.Id;
            }

            manager.UpdateCamerasWithDelay();
            ApplicationState.SaveGridConfig();
        }

        public void UpdateCahnnelsWithDelay()
        {
            // It starts only when idle, so the one-second wait counts from the first request in a
            // burst, not from the last.
            if (!_delayedUpdateTimer.IsEnabled)
                _delayedUpdateTimer.Start();
        }

        /// <summary>
        /// Walks up the Parent chain to the first element at least 1 pixel wide. Example: an
        /// unmeasured tile of width 0 inside a panel 320.6 wide returns 320 after the int cast.
        /// Returns 0 if no ancestor has a width or if an exception is logged.
        /// </summary>
        public static int FindWidth(FrameworkElement uc)
        {
            if (uc == null)
                return 0;
            try
            {
                var fu = uc;
                while (fu.ActualWidth < 1)
                {
                    fu = fu.Parent as FrameworkElement;
                    if (fu == null)
                        return 0;
                }
                return (int)fu.ActualWidth;
            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
                return 0;
            }
        }

        /// <summary>
        /// The same Parent-chain search as FindWidth, applied to ActualHeight.
        /// </summary>
        public static int FindHeight(FrameworkElement uc)
        {
            if (uc == null)
                return 0;
            try
            {
                var fu = uc;
                while (fu.ActualHeight < 1)
                {
                    fu = fu.Parent as FrameworkElement;
                    if (fu == null)
                        return 0;
                }
                return (int)fu.ActualHeight;
            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
                return 0;
            }
        }

        /// <summary>
        /// The unsubscribe-then-subscribe pair leaves one handler per container even after repeated
        /// Add calls. Containers without a Description get handlers but no feed.
        /// </summary>
        private void StartAllCameras()
        {
            try
            {
                foreach (var cameraItem in _cameras)
                {
                    cameraItem.ChangeChannelRequested -= ChannelContainer_ChangeChannelRequested;
                    cameraItem.ChangeChannelRequested += ChannelContainer_ChangeChannelRequested;

                    cameraItem.MouseLeftButtonDown -= ChannelContainer_MouseLeftButtonDown;
                    cameraItem.MouseLeftButtonDown += ChannelContainer_MouseLeftButtonDown;

                    if (cameraItem.Description == null)
                        continue;
                    ChangeChannel(cameraItem, cameraItem.Description);
                }
            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
            }
        }


        public void ClearAndStopTimers()
        {
            // Handlers and feeds are released while the list still holds the containers; the list
            // is cleared only afterwards.
            ClearEventHandles();
            _cameras.Clear();

            StopTimers();
        }

        private void StopTimers()
        {
            try
            {
                // Stopped timers are kept rather than discarded, so StartTimers reuses the same
                // instances.
                if (_updatePicturesDispatcherTimer != null)
                {
                    _updatePicturesDispatcherTimer.Stop();
                    _updatePicturesDispatcherTimer.Tick -= UpdatePictures_Tick;
                }

                if (_updateStatTimer != null)
                {
                    _updateStatTimer.Stop();
                    _updateStatTimer.Tick -= UpdateStatTimer_Tick;
                }

            }

            catch (Exception exc)
            {
                SLogger.LogException(exc);
            }
        }

        private void StartTimers()
        {
            try
            {
                if (_updatePicturesDispatcherTimer == null)
                    _updatePicturesDispatcherTimer = new DispatcherTimer();
                // The two TimeSpan overloads differ: the five-argument form ends in milliseconds
                // (2 ms here), and the four-argument form below ends in seconds (2 s).
                _updatePicturesDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 2);
                // Removing before adding means repeated StartTimers calls never stack Tick
                // handlers.
                _updatePicturesDispatcherTimer.Tick -= UpdatePictures_Tick;
                _updatePicturesDispatcherTimer.Tick += UpdatePictures_Tick;

                if (!_updatePicturesDispatcherTimer.IsEnabled)
                    _updatePicturesDispatcherTimer.Start();

                if (_updateStatTimer == null)
                    _updateStatTimer = new DispatcherTimer();
                _updateStatTimer.Interval = new TimeSpan(0, 0, 0, 2);
                _updateStatTimer.Tick -= UpdateStatTimer_Tick;
                _updateStatTimer.Tick += UpdateStatTimer_Tick;
                if (!_updateStatTimer.IsEnabled)
                    _updateStatTimer.Start();
            }
            catch (Exception exc)
            {
                SLogger.LogException(exc);
            }
        }

        private void UpdateStatTimer_Tick(object sender, EventArgs e)
        {
            _lastCamera = 0;
            if (_cameras == null)
                return;
            // Count is read again on each pass, and each item has its own try, so a failing
            // container is logged and the rest still update.
            while (_lastCamera < _cameras.Count)
            {
                try
                {
                    var cameraItem = _cameras[_lastCamera];
                    cameraItem.UpdateStat();
                }
                catch (Exception exc)
                {

                    SLogger.LogException(exc);
                }
                _lastCamera++;
            }
            _lastCamera = 0;
        }

        public void UpdatePictures_Tick(object o, EventArgs sender)
        {
            _lastCamera = 0;
            if (_cameras == null)
                return;
            // Same per-item loop as the stats tick, but it pulls pictures. Because both ticks
            // reset the shared index to 0 at start and end, neither depends on the other's
            // progress.
            while (_lastCamera < _cameras.Count)
            {
                try
                {
                    var cameraItem = _cameras[_lastCamera];
                    cameraItem.UpdatePicture();
                }
                catch (Exception exc)
                {
                    SLogger.LogException(exc);
                }
                _lastCamera++;
            }
            _lastCamera = 0;
        }

        /// <summary>
        /// Requires chd to be non-null, since chd.Id is read. The old feed is stopped, the new
        /// description is stored, and the feed restarts at the tile's size. Tiles in full-screen or
        /// archive mode pass true for that flag and then have sound switched on only when both the
        /// global and the channel setting are on.
        /// </summary>
        public void ChangeChannel(ChannelContainer cc, ChannelDescription chd)
        {
            var manager = ApplicationState.LtvGorizont;
            if (manager == null)
                return;

            if (cc == null)
                return;

            //если я поменял код прогоризонта, то прекращаю приём картинки и убираю с последней картинки
            RemoveSetPictureHandler(cc);

            cc.Description = chd;

            var width = FindWidth(cc);
            var height = FindHeight(cc);
            manager.StartCamera(chd.Id,
                                       cc.SetPicture,
                                       cc.SetInfo, cc.SetSoundFrame,
                                       width,
                                       height,
                                       cc.FullScreenMode || cc.ArchiveMode,
                                       ApplicationState.FrameRate);

            //если звук включен и канал его имеет
            if (cc.FullScreenMode || cc.ArchiveMode)
                manager.SwitchSoundOnCamera(chd.Id, cc.SetPicture, ApplicationState.IsSoundOn && chd.IsSoundOn);

            cc.StartAnimation();
        }

        /// <summary>
        /// Works like ChangeChannel but keeps the current Description and leaves sound and
        /// animation alone. Callers must make sure Description is set, as RestartAllCameras does.
        /// </summary>
        private void RestartChannel(ChannelContainer cc)
        {
            var manager = ApplicationState.LtvGorizont;
            if (manager == null)
                return;

            if (cc == null)
                return;

            //если я поменял код прогоризонта, то прекращаю приём картинки и убираю с последней картинки
            RemoveSetPictureHandler(cc);

            var width = FindWidth(cc);
            var height = FindHeight(cc);
            manager.StartCamera(cc.Description.Id,
                                       cc.SetPicture,
                                       cc.SetInfo, cc.SetSoundFrame,
                                       width,
                                       height,
                                       cc.FullScreenMode || cc.ArchiveMode,
                                       ApplicationState.FrameRate);
        }

        /// <summary>
        /// Does nothing for an empty tile, because there is no id to stop.
        /// </summary>
        private void RemoveSetPictureHandler(ChannelContainer cc)
        {
            var manager = ApplicationState.LtvGorizont;
            if (cc.Description != null)
                manager.StopCamera(cc.Description.Id, cc.SetPicture);
        }

        /// <summary>
        /// Stops feeds but keeps descriptions and handlers, so RestartAllCameras can resume the
        /// same channels later.
        /// </summary>
        public void PauseAllCameras()
        {
            var manager = ApplicationState.LtvGorizont;
            foreach (var cameraItem in _cameras)
                if (cameraItem.Description != null)
                    manager.StopCamera(cameraItem.Description.Id, cameraItem.SetPicture);
        }

        public void RestartAllCameras()
        {
            foreach (var cameraItem in _cameras)
                if (cameraItem.Description != null)
                    RestartChannel(cameraItem);
        }

        private void ChannelContainer_ChangeChannelRequested(object sender, ChannelContainer.ChangeChannelRequestedEventArgs args)
        {
            var manager = ApplicationState.LtvGorizont;
            if (manager == null)
                return;

            var container = sender as ChannelContainer;
            if (container == null)
                return;

            var channelNumber = GridTypesHelper.GetNumber(ApplicationState.Grid1Config.GridType, container);
            // A requested id of Guid.Empty means clear this tile rather than switch it.
            if (args.ChannelId == Guid.Empty)
            {
                StopAndRemoveChannel(container, channelNumber);
                return;
            }

            // The new channel is looked up by id among the manager's AvailableChannels.
            var chd = manager.AvailableChannels.FirstOrDefault(c => c.Id == args.ChannelId);

            // After the switch, the slot's entry in the current grid map is set to the new id and
            // saved, and only then does the manager refresh its cameras.
            ChangeChannel(container, chd);

            // запоминаем текущий канал
            ApplicationState.Grid1Config.GridsChannels[ApplicationState.Grid1Config.GridType][channelNumber] = container.Description.Id;
            ApplicationState.SaveGridConfig();

            manager.UpdateCameras();
        }

        /// <summary>
        /// Clears a tile completely: stops its feed, blanks and hides the picture, drops its
        /// description and selection, then removes its slot from the saved grid map.
        /// </summary>
        private static void StopAndRemoveChannel(ChannelContainer cc, int number)
        {
            var manager = ApplicationState.LtvGorizont;

            if (cc.Description != null)
                manager.StopCamera(cc.Description.Id, cc.SetPicture);
            cc.SetPicture(null);
            cc.HidePicture();
            cc.Description = null;
            cc.Selected = false;
            manager.UpdateCameras();

            ApplicationState.Grid1Config.GridsChannels[ApplicationState.Grid1Config.GridType].Remove(number);
            ApplicationState.SaveGridConfig();
        }

        private void ChannelContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks change selection; a double click has ClickCount 2 and is ignored
            // here. Tiles in full-screen, archive or preview mode never take part in selection.
            if (e.ClickCount < 2)
            {
                var cc = sender as ChannelContainer;
                if (cc == null)
                    return;
                if (cc.FullScreenMode || cc.ArchiveMode || cc.PreviewMode)
                    return;

                // The previous state is read before all tiles are deselected. Clicking a selected
                // tile leaves nothing selected, and clicking another tile selects only that one.
                // Clicking an empty tile just clears every selection.
                var currentState = cc.Selected;

                foreach (var cameraItem in _cameras)
                    cameraItem.Selected = false;

                if (cc.Description != null)
                    cc.Selected = !currentState;
            }
        }

        private void ClearEventHandles()
        {
            if (_cameras == null)
                return;
            foreach (var cameraItem in _cameras)
            {
                cameraItem.ChangeChannelRequested -= ChannelContainer_ChangeChannelRequested;
                cameraItem.MouseLeftButtonDown -= ChannelContainer_MouseLeftButtonDown;

                // Releases the feed first and then stops the container, once for each entry still
                // in the list.
                RemoveSetPictureHandler(cameraItem);

                cameraItem.Stop();
            }
        }
    }
}
