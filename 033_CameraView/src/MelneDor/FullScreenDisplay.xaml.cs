using System;
using System.Windows;
using System.Windows.Controls;

namespace CameraView.MelneDor
{
    /// <summary>
    /// One channel over the whole grid, live or from the archive. The grid's cameras are paused
    /// while it is shown; ExitFullscreen tells the grid to restart them.
    /// </summary>
    public partial class FullScreenDisplay : UserControl
    {
        private ChannelContainerManager _manager;
        private ChannelContainer _container;

        public event EventHandler ExitFullscreen;

        public FullScreenDisplay()
        {
            InitializeComponent();
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void StartVideo(ChannelContainer request)
        {
            var cc = NewContainer(request.Description);
            cc.EnableFullScreenView();
            _manager.AddCamera(cc);
        }

        public void StartArchiveFromMultiPicture(ChannelContainer request, DateTime startTime, double speed, bool isForward)
        {
            var cc = NewContainer(request.Description);
            cc.EnableArchiveFullScreenView();
            _manager.AddArchiveCamera(cc);
            _manager.SetInitialArchiveBounds(startTime);
            _manager.StartArchive(startTime, speed, isForward, false);
        }

        /// <summary>Replaces the shown container with a new one for the channel.</summary>
        private ChannelContainer NewContainer(SolveTro.ChannelDescription description)
        {
            StopContainer();
            _manager = new ChannelContainerManager();
            _container = new ChannelContainer { Description = description };
            _container.FullScreenRequested = Container_FullScreenRequested;
            _container.ArchiveRequested = Container_ArchiveRequested;
            Host.Children.Add(_container);
            return _container;
        }

        /// <summary>The archive view asks for live video of its channel.</summary>
        private void Container_FullScreenRequested(object sender, EventArgs e)
        {
            StartVideo(_container);
        }

        /// <summary>
        /// From live video the request opens the archive; in the archive it moves, pauses or
        /// changes the speed of the playback.
        /// </summary>
        private void Container_ArchiveRequested(object sender, ChannelContainer.ArchiveRequestedEventArgs args)
        {
            if (!_container.ArchiveMode)
            {
                StartArchiveFromMultiPicture(_container, args.StartTime, args.Speed, args.IsForward);
                return;
            }
            _manager.StartArchive(args.StartTime, args.Speed, args.IsForward, args.OneFrameOnly);
        }

        private void StopContainer()
        {
            if (_container == null)
                return;
            if (_container.ArchiveMode && _container.Description != null)
                ApplicationState.MelneDor.StopArchive(_container.Description.Id, _container.SetPicture);
            _manager.ClearAndStopTimers();
            Host.Children.Clear();
            _container = null;
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            StopContainer();
            Visibility = Visibility.Collapsed;
            if (ExitFullscreen != null)
                ExitFullscreen(this, EventArgs.Empty);
        }
    }
}
