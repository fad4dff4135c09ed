using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Forms = System.Windows.Forms;
using Strings = Localization.Strings.FenlaDex.MainWindow;

namespace ArchivePlayer
{
    /// <summary>
    /// The player's main window (missing from the repository, written in its plainest form from its callers): the user
    /// chooses a folder of the local archive, the window lists the channels of the archive files in it (the .mcm files
    /// that 013's McmReader reads), and the channel chosen last is the archive that the local frames receivers
    /// (LocalArchiveFramesReceiverFabric) read. Closing the window ends the program.
    /// </summary>
    public partial class MainWindow
    {
        private static readonly object Sync = new object();
        private static IFrameDecodingService _archiveDecodingService;
        private static string _archiveFileName;

        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IAppTerminator _appTerminator;

        public MainWindow(IFrameDecodingService frameDecodingService, IArchiveIntervalsProvider archiveIntervalsProvider,
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric, IAppTerminator appTerminator, ICommonConfigReader commonConfigReader,
            IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader)
        {
            if (frameDecodingService == null)
                throw new ArgumentNullException("frameDecodingService");
            if (appTerminator == null)
                throw new ArgumentNullException("appTerminator");
            _frameDecodingService = frameDecodingService;
            _appTerminator = appTerminator;
            InitializeComponent();
        }

        /// <summary>A reader of the archive file of the chosen channel (each receiver disposes its own); null before a choice.</summary>
        public static McmReader GetArchiveReader()
        {
            lock (Sync)
                return _archiveFileName == null ? null : new McmReader(_archiveDecodingService, _archiveFileName, true);
        }

        /// <summary>The archive files hold each channel's video and sound.</summary>
        public static ArchiveChannelType GetArchiveType()
        {
            return ArchiveChannelType.Default;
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

        /// <summary>One item a channel of each archive file of the folder (and its sub-folders); a file that can't be read is reported.</summary>
        private void LoadChannels(string folder)
        {
            ChannelsListBox.Items.Clear();
            var files = Directory.GetFiles(folder, "*.mcm", SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                GUIcommon.ShowInfo(this, Strings.EmptyDirsError);
                return;
            }
            foreach (var file in files)
            {
                try
                {
                    using (var reader = new McmReader(_frameDecodingService, file, true))
                    {
                        foreach (var channel in reader.GetChannels())
                        {
                            var name = channel.GetChannelName();
                            ChannelsListBox.Items.Add(new ListBoxItem
                            {
                                Content = string.IsNullOrEmpty(name) ? Strings.UnknownChannelName : name,
                                Tag = file
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "Archive file " + file);
                    GUIcommon.ShowInfo(this, Strings.ConvertationProcessError);
                }
            }
        }

        private void ChannelsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ChannelsListBox.SelectedItem as ListBoxItem;
            if (item == null)
                return;
            lock (Sync)
            {
                _archiveDecodingService = _frameDecodingService;
                _archiveFileName = (string)item.Tag;
            }
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            _appTerminator.TerminateApplication(0);
        }
    }
}
