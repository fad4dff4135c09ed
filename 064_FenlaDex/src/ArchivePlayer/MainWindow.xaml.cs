using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalviRa;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Common.RealTimeFrameProvider;
using Forms = System.Windows.Forms;
using Strings = Localization.Strings.FenlaDex.MainWindow;

namespace ArchivePlayer
{
    /// <summary>
    /// The player's main window (missing from the repository, written in its plainest form from its callers): the user
    /// chooses a folder of the local archive, the window lists the channels of the archive files in it (the .mcm files,
    /// read by the MCM player's file storage), and the file of the channel chosen is the archive that the local frames
    /// source (LocalArchiveFramesReceiverFabric) reads. The window places the archive grid over it as the MCM player's
    /// window does: the file's channels, the chosen one first, played through the frames source, intervals and config
    /// readers it is handed. Closing the window ends the program.
    /// </summary>
    public partial class MainWindow
    {
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IArchiveIntervalsProvider _archiveIntervalsProvider;
        private readonly LocalArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly IAppTerminator _appTerminator;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private ArchiveGrid _archiveGrid;

        public MainWindow(IFrameDecodingService frameDecodingService, IArchiveIntervalsProvider archiveIntervalsProvider,
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric, IAppTerminator appTerminator, ICommonConfigReader commonConfigReader,
            IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader)
        {
            if (frameDecodingService == null)
                throw new ArgumentNullException("frameDecodingService");
            if (appTerminator == null)
                throw new ArgumentNullException("appTerminator");
            _frameDecodingService = frameDecodingService;
            _archiveIntervalsProvider = archiveIntervalsProvider;
            // The window chooses the file that the program's local frames source reads.
            _archiveFramesReceiverFabric = (LocalArchiveFramesReceiverFabric)archiveFramesReceiverFabric;
            _appTerminator = appTerminator;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;
            InitializeComponent();
        }

        private void ArchiveFolderDialogBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() != Forms.DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath))
            {
                GUIcommon.ShowInfo(this, Strings.NoSelectedDirsError);
                return;
            }
            ArchiveFolderTxtBox.Text = dialog.SelectedPath;
            LoadChannels(dialog.SelectedPath);
        }

        /// <summary>
        /// One item a channel of each archive file of the folder (and its sub-folders); a file that can't be read is
        /// reported, one whose channel an earlier file holds is left out (the storage says so).
        /// </summary>
        private void LoadChannels(string folder)
        {
            ChannelsListBox.Items.Clear();
            var files = Directory.GetFiles(folder, "*.mcm", SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                GUIcommon.ShowInfo(this, Strings.EmptyDirsError);
                return;
            }
            // The storage reads only the files' tracks; the frames are decoded by the program's service.
            var storage = new McmFilesStorage(new McmFrameDecodingService());
            storage.DublicateChannelFound += () => GUIcommon.ShowInfo(this, Localization.Strings.CalviRa.Main.DuplicateChannelFound);
            foreach (var file in files)
            {
                try
                {
                    storage.TryAddFile(file);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "Archive file " + file);
                    GUIcommon.ShowInfo(this, Strings.ConvertationProcessError);
                }
            }
            foreach (var file in storage.Files)
            {
                foreach (var track in file.TracksInfo)
                {
                    ChannelsListBox.Items.Add(new ListBoxItem
                    {
                        Content = string.IsNullOrEmpty(track.ChannelName) ? Strings.UnknownChannelName : track.ChannelName,
                        Tag = Tuple.Create(file, track.ChannelId)
                    });
                }
            }
        }

        private void ChannelsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ChannelsListBox.SelectedItem as ListBoxItem;
            if (item == null)
                return;
            var choice = (Tuple<McmFileInfo, Guid>)item.Tag;
            _archiveFramesReceiverFabric.SelectArchive(choice.Item1);
            PlaceGrid(choice.Item1, choice.Item2);
        }

        /// <summary>The archive grid of the file's channels, the chosen one in the first cell, playing from the file's start.</summary>
        private void PlaceGrid(McmFileInfo file, Guid chosenChannelId)
        {
            _archiveGrid?.Dispose();
            var channels = new[] { chosenChannelId }.Concat(file.TracksInfo.Select(t => t.ChannelId).Where(id => id != chosenChannelId)).ToList();
            var gridConfig = new GridConfig { GridType = GridTypesHelper.GetGridTypeWithSuitableCapacity(channels.Count) };
            for (int place = 0; place < Math.Min(channels.Count, gridConfig.GridType.TypeCapacity()); place++)
                gridConfig.ModifyOrCreateCellConfig(place, channels[place]).Mode = GridCellMode.Archive;

            var gridConfigProvider = new McmGridConfigsProvider(gridConfig, GridTypesHelper.SortedGridTypes.ToList(), this,
                _archiveIntervalsProvider, _archiveFramesReceiverFabric, _channelsConfigReader, _multiServerConfigReader);
            gridConfigProvider.FillRootSecObject(new[] { file });
            var frameProvider = new RealTimeFrameProvider(_archiveFramesReceiverFabric, _channelsConfigReader, _multiServerConfigReader, null);
            // The local player exports nothing (McArchivePlayerArchiveViewerInitParams.ArchiveExportAvailable).
            var archiveGrid = new ArchiveGrid(gridConfigProvider, null, _archiveIntervalsProvider, frameProvider,
                new VideoFrameExtractor(_frameDecodingService), false, true)
            {
                Width = double.NaN,
                Height = double.NaN,
                IsBlackStyle = true
            };
            archiveGrid.SetGridContextMenuCreator(new ArchiveGridContextMenuCreator(archiveGrid, gridConfigProvider,
                new McmGridsController(gridConfig), null, new GridInitParams(string.Empty, null)));
            PlaceForGrid.Content = archiveGrid;
            _archiveGrid = archiveGrid;
            // As in the MCM player: a search from 15 years back covers all that a file holds.
            archiveGrid.BulkDisplacement(gridConfig, () => GUIcommon.BeginInvokeIfRequired(() => archiveGrid.FindFramesAndFragments(DateTime.Now.AddYears(-15))));
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            _archiveGrid?.Dispose();
            _appTerminator.TerminateApplication(0);
        }
    }
}
