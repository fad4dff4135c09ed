using System;
using System.Windows;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using GUISDK;
using GUISDK.Controls;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>
    /// A live window of a camera that Orion asked to show: the channel's live picture (GUISDK's viewer), placed next to
    /// the other windows (SyncThread.GetNextMontiorPosition); when it closes, the sync thread forgets it.
    /// </summary>
    public class VideoViewForm : McStyledWindow
    {
        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly PluginRtVideoViewer _viewer = new PluginRtVideoViewer();

        public VideoViewForm(IArchiveFramesReceiverFabric archiveFramesReceiverFabric, IChannelsConfigReader channelsConfigReader,
            IMultiServerConfigReader multiServerConfigReader)
        {
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;
            Width = 640;
            Height = 480;
            Content = _viewer;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Loaded += (s, e) =>
            {
                var position = SyncThread.Instance.GetNextMontiorPosition(ActualWidth, ActualHeight);
                Left = position.X;
                Top = position.Y;
            };
            Closed += (s, e) =>
            {
                if (CurrentChannel != null)
                    SyncThread.Instance.OnMonitorClosed(CurrentChannel.ChannelId);
            };
        }

        /// <summary>The channel that the window shows.</summary>
        public RealTimeCameraChannel CurrentChannel { get; private set; }

        public void SetRtChannel(RealTimeCameraChannel channel)
        {
            CurrentChannel = channel;
            if (channel == null)
                return;
            Title = channel.Name;
            _viewer.Play(channel.ChannelId);
        }
    }
}
