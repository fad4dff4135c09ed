using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Forms = System.Windows.Forms;

namespace Gardalor.GUI
{
    /// <summary>
    /// The archive export of the players: the channels to export (those first chosen are checked), the interval and the
    /// folder; Start writes an MP4 file a channel into the folder (ArchiveExportSession), reading the archive through the
    /// program's archive receivers.
    /// </summary>
    public class ArchiveExport : UserControl
    {
        private readonly IArchiveIntervalsProvider _archiveIntervalsProvider;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly StackPanel _channels = new StackPanel();
        private readonly DateTimePicker _from = new DateTimePicker { Margin = new Thickness(2) };
        private readonly DateTimePicker _to = new DateTimePicker { Margin = new Thickness(2) };
        private readonly TextBox _folder = new TextBox { IsReadOnly = true, MinWidth = 240, Margin = new Thickness(2) };
        private readonly ProgressBar _progress = new ProgressBar { Height = 16, Maximum = 100, Margin = new Thickness(2) };
        private readonly TextBlock _status = new TextBlock { Margin = new Thickness(2), TextWrapping = TextWrapping.Wrap };
        private readonly Button _start = new Button { Content = "Start", MinWidth = 90, Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Right };
        private IArchiveFramesReceiverFabric _fabric;
        private ISecObjectDescription _root;
        private bool _addSound;
        private bool _isTimestamps;
        private ArchiveExportSession _session;

        public ArchiveExport(IArchiveIntervalsProvider archiveIntervalsProvider, IChannelsConfigReader channelsConfigReader,
            IMultiServerConfigReader multiServerConfigReader)
        {
            _archiveIntervalsProvider = archiveIntervalsProvider;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;
            var browse = new Button { Content = "...", MinWidth = 30, Margin = new Thickness(2) };
            browse.Click += (s, e) => ChooseFolder();
            _start.Click += (s, e) => Start();
            var folder = new DockPanel();
            DockPanel.SetDock(browse, Dock.Right);
            folder.Children.Add(browse);
            folder.Children.Add(_folder);
            var panel = new StackPanel { Margin = new Thickness(8), MinWidth = 320 };
            panel.Children.Add(new ScrollViewer { Content = _channels, MaxHeight = 240 });
            panel.Children.Add(_from);
            panel.Children.Add(_to);
            panel.Children.Add(folder);
            panel.Children.Add(_start);
            panel.Children.Add(_progress);
            panel.Children.Add(_status);
            Content = panel;
            Unloaded += (s, e) => _session?.Dispose();
        }

        /// <param name="addSound">The files take the channels' sound too.</param>
        /// <param name="isTimestamps">The frames keep the intervals of their times.</param>
        public void Initialize(IArchiveFramesReceiverFabric fabric, ISecObjectDescription root, GridArchiveExportParams exportParams,
            DateTime fromUtc, DateTime toUtc, ArchiveViewerInitParams viewerInitParams, bool addSound, bool isTimestamps)
        {
            _fabric = fabric;
            _root = root;
            _addSound = addSound;
            _isTimestamps = isTimestamps;
            _from.Value = fromUtc.ToLocalTime();
            _to.Value = toUtc.ToLocalTime();
            _channels.Children.Clear();
            foreach (var channel in root.GetAllChildrenChannelDescriptions().Where(c => exportParams.AllowedChannels.Contains(c.Id)))
                _channels.Children.Add(new CheckBox { Content = channel.Name, Tag = channel, IsChecked = exportParams.SelectedChannels.Contains(channel.Id) });
        }

        private void ChooseFolder()
        {
            using (var dialog = new Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == Forms.DialogResult.OK)
                    _folder.Text = dialog.SelectedPath;
            }
        }

        private void Start()
        {
            var channels = _channels.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => (IChannelDescription)c.Tag).ToList();
            if (channels.Count == 0 || string.IsNullOrEmpty(_folder.Text) || _from.Value == null || _to.Value == null || _from.Value >= _to.Value)
            {
                GUIcommon.ShowInfo(this, Localization.Strings.FenlaDex.BackupWindow.ErrorTimeSpan);
                return;
            }
            DateTime from = _from.Value.Value.ToUniversalTime(), to = _to.Value.Value.ToUniversalTime();
            var infos = channels.Select(c => new ChannelExportInfo(c.Id, c.Name, false, RotationModes.None, c.DevTypeId, _addSound)).ToList();
            var files = channels.Select(c => Path.Combine(_folder.Text, MakeFileName(c.Name, from))).ToList();
            _start.IsEnabled = false;
            _session?.Dispose();
            _session = new ArchiveExportSession(new FrameDecodingService(),
                p => Dispatcher.BeginInvoke(new Action(() => Finished(p.ToString() + "%"))),
                e => Dispatcher.BeginInvoke(new Action(() => Finished(e.ToString()))),
                (frame, channelId, percent, isKey) => Dispatcher.BeginInvoke(new Action(() => _progress.Value = percent)),
                null, null, new ReceiverExportContext(_fabric));
            _session.ExportRequestAsync(new ExportArchiveRequest(infos, true, from, to, ExportType.STANDARD, files, 25, true, _isTimestamps));
        }

        private void Finished(string status)
        {
            _status.Text = status;
            _start.IsEnabled = true;
        }

        private static string MakeFileName(string channelName, DateTime fromUtc)
        {
            string name = channelName + "_" + fromUtc.ToLocalTime().ToString("yyyyMMdd_HHmmss") + ".mp4";
            return string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
        }

        /// <summary>Reads a channel's archive for the export through the program's archive receivers, as fast as they read.</summary>
        private class ReceiverExportContext : ExportUserContext
        {
            private readonly IArchiveFramesReceiverFabric _fabric;

            public ReceiverExportContext(IArchiveFramesReceiverFabric fabric)
            {
                _fabric = fabric;
            }

            public override IEnumerable<FrameRef> ReadFrames(ChannelExportInfo channel, DateTime from, DateTime to)
            {
                var frames = new BlockingCollection<ArchiveFrameData>(100);
                var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), channel.ChannelId, new FrameLink(channel.ChannelId, from, null),
                    channel.AddSound ? new FrameLink(channel.ChannelId, from, null) : null, Guid.NewGuid(), true, 0, false, false, false, false,
                    SearchTypes.FULL, false);
                using (var receiver = _fabric.GetFramesReceiver(receiverParams, new Distributor(frames), 100))
                {
                    receiver.Start();
                    ArchiveFrameData data;
                    while (frames.TryTake(out data, TimeSpan.FromSeconds(30)) && data.frame != null)
                    {
                        if (data.frame.FrameWrapper.TimeStamp > to)
                        {
                            data.frame.Dispose();
                            break;
                        }
                        yield return data.frame;
                    }
                }
            }
        }

        private class Distributor : IArchiveFramesDistributor
        {
            private readonly BlockingCollection<ArchiveFrameData> _frames;

            public Distributor(BlockingCollection<ArchiveFrameData> frames)
            {
                _frames = frames;
            }

            public bool Distribute(Guid channelId, ArchiveFrameData data)
            {
                return _frames.TryAdd(data, TimeSpan.FromSeconds(30));
            }
        }
    }
}
