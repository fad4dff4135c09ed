/*
 * Copies a chosen time range of the selected channels from an opened archive into a new local
 * archive in a folder the user picks. Initialize fills the channel list from the reader archive.
 * The Start button checks the folder and the selection, builds a writer archive with one H264
 * channel and one frame writer per checked channel, and starts an ArchiveBackupManager that feeds
 * frames back through FrameWhenPlayDistribute. Frames are written on the UI thread, with cache
 * flushes and status refreshes gated by a 1000 interval. Completion, the Stop button or closing
 * the window all end in FinishBackup, which disposes the manager, forces a final status and
 * commits the writer archive.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.NewArchive;
using Gardalor.NewTypes.Media;
using Gardalor.NewTypes.Media.VideoFrameWrapper;
using Gardalor.NewTypes.Media.VideoFrameWrapper.H264;
using Gardalor.NewTypes.Server;
using Gardalor.NewTypes.Server.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Server.NewArchive;
using GUI;
using LogsWorker;
using Localization.Strings.FenlaDex;
using Forms = System.Windows.Forms;

namespace FenlaDex
{
    /// <summary>
    /// Interaction logic for BackupWindow.xaml
    /// </summary>
    public partial class BackupWindow
    {
        /// <summary>
        /// Timestamp of the newest successfully written frame. UpdateStatus measures progress from
        /// it, and StartBackup resets it to the start of the range.
        /// </summary>
        DateTime _lastVideoFrameCameTime = Utils.DefaultTime;

        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly ICommonConfigReader _commonConfigReader;

        /// <summary>
        /// Set only by the folder dialog; while it is null or empty, CkeckBeforeStart refuses to
        /// start.
        /// </summary>
        private string _outFolderPath;

        private List<Guid> _availableChannels;
        private int _checkedCount;
        /// <summary>
        /// Channel ids captured when the backup starts, so checkbox changes during a run do not
        /// change what is written.
        /// </summary>
        private List<Guid> _checkedIdsList;

        private Archive _readerArchive;
        private Archive _writerArchive;

        /// <summary>
        /// Running sum of the byte counts from successful frame writes; the status shows it in
        /// whole megabytes (divided by 1048576).
        /// </summary>
        private long _totalWritedBytes;
        /// <summary>
        /// State passed by reference to Utils.IntervalPassed with 1000, which gates how often
        /// cached data is flushed and the status is redrawn.
        /// </summary>
        private int _lastUpdated;
        /// <summary>
        /// Environment.TickCount in milliseconds at start; UpdateStatus turns the difference into
        /// elapsed seconds.
        /// </summary>
        private int _startTime;
        /// <summary>
        /// Set by FinishBackup so the Stop button cannot finish the same run twice; StartBackup
        /// clears it.
        /// </summary>
        private bool _stopped;
        /// <summary>
        /// True from StartBackup until FinishBackup; it blocks a second start and makes closing ask
        /// for confirmation.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Maps each checked channel id to its writer stream in _writerArchive. It is cleared and
        /// rebuilt on every start, and incoming frames are routed by their source id.
        /// </summary>
        private readonly Dictionary<Guid, FramesWriterStreamWriterArch> _srcToFramesWriterStream = new Dictionary<Guid, FramesWriterStreamWriterArch>();
        private ArchiveBackupManager _archiveBackupManager;

        /// <summary>
        /// Every dependency must be non-null. The channel and multi-server readers are used only to
        /// build the viewer's local params, while the other three are kept for creating the writer
        /// archive and backup manager later.
        /// </summary>
        public BackupWindow(
            IFrameDecodingService frameDecodingService, 
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric, 
            ICommonConfigReader commonConfigReader,
            IChannelsConfigReader channelsConfigReader,
            IMultiServerConfigReader multiServerConfigReader)
        {
            if (frameDecodingService == null)
            {
                throw new ArgumentNullException("frameDecodingService");
            }

            if (archiveFramesReceiverFabric == null)
            {
                throw new ArgumentNullException("archiveFramesReceiverFabric");
            }
            if (commonConfigReader == null)
            {
                throw new ArgumentNullException("commonConfigReader");
            }

            if (channelsConfigReader == null)
            {
                throw new ArgumentNullException("channelsConfigReader");
            }

            if (multiServerConfigReader == null)
            {
                throw new ArgumentNullException("multiServerConfigReader");
            }

            _frameDecodingService = frameDecodingService;
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _commonConfigReader = commonConfigReader;
            // InitializeComponent creates ArcViewer, so the viewer settings can only be applied
            // after it.
            InitializeComponent();

            // Shows one channel at a time, without loading fragments or showing the fragments
            // panel.
            var settings = new ArchiveViewerSettings(
                new LocalMcParams(archiveFramesReceiverFabric, channelsConfigReader, multiServerConfigReader, null))
            {
                DisplayMode = ChannelDisplayModes.One,
                LoadFragmentsAndShowFragmentsPanel = false,
                IsSaveBtnVisible = true,
                IsPrintBtnVisible = true
            };
            ArcViewer.ApplySettings(settings);
        }

        /// <summary>
        /// While a backup is running, closing needs confirmation. Yes finishes the backup with an
        /// empty message, so no info box appears; No cancels the close and the backup keeps
        /// running.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_started)
            {
                if (GUIcommon.ConfirmDlg(string.Format(Localization.Strings.FenlaDex.BackupWindow.ClosingWhenBackupingProccesConfirm, this.Title)))
                {
                    FinishBackup("");
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Must be called before the window is used: it stores the reader archive that
        /// item_Selected and StartBackup query, presets the pickers to the archive's range, and
        /// adds one list row per channel.
        /// </summary>
        public void Initialize(Archive reader, List<Guid> availableChannels, DateTime minTime, DateTime maxTime)
        {
            _readerArchive = reader;
            _availableChannels = availableChannels;

            dateTimePickerFrom.Value = minTime;
            dateTimePickerTo.Value = maxTime;

            foreach (var availableChannelId in _availableChannels)
            {
                // If one channel fails, for example while its display name is fetched, the failure
                // is logged and only that row is left out.
                try
                {
                    // GetCheckedChannels reads this layout back: a StackPanel tagged with the id
                    // whose first child is the CheckBox. Changing the order or the tag breaks
                    // channel selection.
                    var row = new StackPanel { Orientation = Orientation.Horizontal, Tag = availableChannelId };
                    var checkBox = new CheckBox { Tag = availableChannelId, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2) };
                    checkBox.Tag = availableChannelId;
                    var nameBlock = new TextBlock
                    {
                        Text = reader.GetSchedulerManager.GetChannelDisplayName(availableChannelId),
                        Tag = availableChannelId,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(2)
                    };
                    row.Children.Add(checkBox);
                    row.Children.Add(nameBlock);
                    var lbItem = new ListBoxItem { Content = row, Tag = availableChannelId };
                    lbItem.Selected += item_Selected;
                    ChannelsListBox.Items.Add(lbItem);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            }

            // Selecting the first row raises item_Selected, so the viewer opens on a channel right
            // away.
            if (ChannelsListBox.Items.Count > 0)
            {
                ChannelsListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Shows free space on the drive holding the output folder in gigabytes, as bytes divided
        /// by 1024 three times; for example, 5368709120 bytes shows as 5. Any failure, including a
        /// folder that is not yet set, blanks the text instead of throwing.
        /// </summary>
        private void UpdateAvailableSpace()
        {
            try
            {
                var driveInfo = new DriveInfo(Directory.GetDirectoryRoot(_outFolderPath));
                AvailableSpaceTxt.Text = string.Format(Localization.Strings.FenlaDex.BackupWindow.AvailableSpaceText, (double)driveInfo.AvailableFreeSpace / 1024 / 1024 / 1024);
            }
            catch (Exception)
            {
                AvailableSpaceTxt.Text = "";
            }
        }

        /// <summary>
        /// Rows are tagged with their channel id. The viewer is re-initialized with a channel
        /// definition built from the reader archive's channel name and then jumps to that channel
        /// at Utils.DefaultTime.
        /// </summary>
        void item_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement && (sender as FrameworkElement).Tag is Guid)
            {
                var channelId = (Guid)(sender as FrameworkElement).Tag;

                var secChannel = new SecChannel { Name = _readerArchive.GetSchedulerManager.GetChannelName(channelId) };
                var initParams = new McArchivePlayerArchiveViewerInitParams(new SecObject { channels = { secChannel } });
                initParams.SetSecChannel(secChannel);

                ArcViewer.Initialize(initParams);
                ArcViewer.GoToChannel(channelId, Utils.DefaultTime);
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_started &&
                CkeckBeforeStart())
            {
                StartBackup();
            }
        }

        /// <summary>
        /// Walks the rows in list order and collects the tag of each row whose first child is a
        /// CheckBox with IsChecked exactly true, so an unchecked or indeterminate box is skipped.
        /// The result is never null and may be empty.
        /// </summary>
        private List<Guid> GetCheckedChannels()
        {
            var checkedIds = new List<Guid>();
            for (int i = 0; i < ChannelsListBox.Items.Count; i++)
            {
                var item = ChannelsListBox.Items[i] as ListBoxItem;
                if (item != null
                    && item.Content is StackPanel
                    && (item.Content as StackPanel).Tag is Guid
                    && (item.Content as StackPanel).Children[0] is CheckBox
                    && ((item.Content as StackPanel).Children[0] as CheckBox).IsChecked == true)
                {
                    checkedIds.Add((Guid)(item.Content as StackPanel).Tag);
                }
            }
            return checkedIds;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with a message: the folder must be
        /// set, it must exist or be creatable, and at least one channel must be checked.
        /// </summary>
        private bool CkeckBeforeStart()
        {
            if (string.IsNullOrEmpty(_outFolderPath))
            {
                GUIcommon.ShowInfo(this, Localization.Strings.FenlaDex.BackupWindow.OutDirIsEmptyError);
                return false;
            }

            if (!Directory.Exists(_outFolderPath))
            {
                try
                {
                    Directory.CreateDirectory(_outFolderPath);
                    // A directory that is still missing after the create call goes to the same
                    // error message as a thrown exception.
                    if (!Directory.Exists(_outFolderPath))
                        throw new Exception();
                }
                catch (Exception)
                {
                    GUIcommon.ShowInfo(this, string.Format(Localization.Strings.FenlaDex.BackupWindow.DirCreationError, _outFolderPath));
                    return false;
                }
            }

            var checkedChannels = GetCheckedChannels();

            if (checkedChannels == null || checkedChannels.Count < 1)
            {
                GUIcommon.ShowInfo(Localization.Strings.FenlaDex.BackupWindow.NoChannelsSelectedError);
                return false;
            }

            return true;
        }

        private void StartBackup()
        {
            // Both pickers must hold a value, because .Value on an empty nullable throws.
            var minTime = dateTimePickerFrom.Value.Value;
            var maxTime = dateTimePickerTo.Value.Value;

            // An empty or reversed range is refused before any state is reset or the UI is locked.
            if (minTime >= maxTime)
            {
                GUIcommon.ShowInfo(Localization.Strings.FenlaDex.BackupWindow.ErrorTimeSpan);
                return;
            }

            UpdateAvailableSpace();

            _stopped = false;
            _totalWritedBytes = 0;
            topPanel.IsEnabled = false;
            _lastUpdated = 0;
            _startTime = Environment.TickCount;
            progressBar.Value = 0;
            _checkedIdsList = GetCheckedChannels();
            StatusTxt.Text = "";
            progressTxt.Text = "";
            StatusPanel.Visibility = Visibility.Visible;

            // The writer archive gets a new id and an empty name. The logic drive config below
            // stores its XML inside the output folder and is linked to this archive id.
            var archiveConfig = new ArchiveConfig("", Guid.NewGuid());
            _writerArchive = new Archive(archiveConfig, false, StreamReaderWriterFabric.Instance().Create(), _frameDecodingService, _commonConfigReader);
            _srcToFramesWriterStream.Clear();
            _writerArchive.SetDatabaseWork(Archive.LocalArchiveMode, false);
            var logicDiskConfig = new ArchiveLogicDriveConfig(Path.Combine(_outFolderPath, "ArchiveLogicDrive.xml"), Guid.NewGuid(), Archive.LocalArchiveMode, _outFolderPath)
                                    {
                                        ArchiveId = archiveConfig.ArchiveId
                                    };
            _writerArchive.AddNewLogicDrive(logicDiskConfig, 0, 0, true, true, false);

            _checkedCount = _checkedIdsList.Count;
            var root = Path.GetPathRoot(_outFolderPath);
            // A single active fixed drive entry that points at the output folder, with the
            // folder's root as its name.
            var drives = new List<ArchiveDriveSettings>
            {
                new ArchiveDriveSettings
                {
                    DriveId = logicDiskConfig.ArchiveLogicDriveId,
                    DriveName = root,
                    DriveStatus = ArchiveDriveStatus.Active,
                    DriveType = DriveType.Fixed,
                    EmergencyDrive = false,
                    DuplicateDrive = false,
                    EnableDatabaseOnDrive = true,
                    EnableArchiveOnDrive = true,
                    MaxArchiveSize = (Int32)(new DriveInfo(root).AvailableFreeSpace / 1024 / 1024),
                    MinFreeSpace = 1024,
                    Path = _outFolderPath
                }
            };

            // The third argument is 16 MB (16777216 bytes).
            _writerArchive.InitializeNewArchive(archiveConfig, drives, 16L * 1024 * 1024, false, false);

            // Each checked channel is added as an IP channel in H264 format under the reader's
            // channel name. Its writer stream is fetched only after the channel exists and is then
            // stored for routing frames.
            for (int i = 0; i < _checkedCount; i++)
            {
                var description = new VideoDataSettings();
                var format = VideoFormat.H264;
                description.SetVideoFormat(format);
                _writerArchive.AddNewArchiveChannel(Archive.LocalArchiveMode, _checkedIdsList[i],
                    _readerArchive.GetSchedulerManager.GetChannelName(_checkedIdsList[i]),
                    ArchiveChannelType.IP, description);

                _srcToFramesWriterStream.Add(_checkedIdsList[i],
                    _writerArchive.GetFramesWriterStreamWriterArch(ArchiveTypes.Write, _checkedIdsList[i]));
            }
            _writerArchive.StartWriting();


            // Progress restarts at the range start, so the first status update reads 0%.
            _lastVideoFrameCameTime = dateTimePickerFrom.Value.Value;
            // Disposes the manager from an earlier run before replacing it.
            _archiveBackupManager?.Dispose();
            // The manager reads the chosen channels and range, calls FrameWhenPlayDistribute for
            // each frame and Finished at the end.
            _archiveBackupManager = new ArchiveBackupManager(_archiveFramesReceiverFabric, 
                _checkedIdsList, minTime, maxTime, true, FrameWhenPlayDistribute, Finished);

            _started = true;
            _writerArchive.Start();
            _archiveBackupManager.Start();
        }

        /// <summary>
        /// Completion can arrive off the UI thread, so FinishBackup is run through InvokeIfRequired
        /// and shows the done message.
        /// </summary>
        private void Finished()
        {
            GUIcommon.InvokeIfRequired(() => FinishBackup(Localization.Strings.FenlaDex.BackupWindow.BackupingIsDone));
        }

        /// <summary>
        /// Frames with no payload are dropped. All other work runs through InvokeIfRequired, so
        /// writes and counters are touched from one thread. srcId must be one of the checked ids,
        /// because the dictionary lookup throws for any other key.
        /// </summary>
        private void FrameWhenPlayDistribute(Guid srcId, FrameWithReqIdEx frameWithReqIdEx)
        {
            if (frameWithReqIdEx.frame == null)
            {
                return;
            }
            GUIcommon.InvokeIfRequired(() =>
            {
                int writedBytes = 0;
                // FrameWithDepends yields the frame's raw wrappers, and each one is written
                // separately.
                foreach (var rawFrameWrapper in frameWithReqIdEx.frame.FrameWithDepends)
                {
                    // Only a write that reports success adds its writedBytes and advances the
                    // progress time.
                    if (_srcToFramesWriterStream[srcId].TryWriteAsync(rawFrameWrapper, ref writedBytes))
                    {
                        _totalWritedBytes += writedBytes;

                        // When the interval check passes, cached scheduler data is flushed and the
                        // status is redrawn, instead of on every frame.
                        if (Utils.IntervalPassed(ref _lastUpdated, 1000))
                        {
                            _writerArchive.GetSchedulerManager.WriteCachedData();
                            UpdateStatus(false);
                        }
                        _lastVideoFrameCameTime = frameWithReqIdEx.frame.FrameWrapper.TimeStamp;
                    }
                }
            });
        }

        /// <summary>
        /// Progress is (last frame time - from) / (to - from), clamped to 0..1 and forced to 1 when
        /// final. For example, 10:00 to 12:00 with the last frame at 10:30 gives 0.25. After 60 s
        /// elapsed, the remaining estimate is 60*(1-0.25)/0.25 = 180 s. Near-zero progress shows 0
        /// instead of dividing by zero, and any error is logged rather than thrown.
        /// </summary>
        private void UpdateStatus(bool isFinal)
        {
            try
            {
                double progressValue = (_lastVideoFrameCameTime - dateTimePickerFrom.Value.Value).TotalMilliseconds / (dateTimePickerTo.Value.Value - dateTimePickerFrom.Value.Value).TotalMilliseconds;
                var active = (Environment.TickCount - _startTime) / 1000.0;
                if (isFinal)
                {
                    progressValue = 1;
                }
                if (progressValue < 0)
                {
                    progressValue = 0;
                }
                if (progressValue > 1)
                {
                    progressValue = 1;
                }
                progressBar.Value = progressValue * progressBar.Maximum;

                StatusTxt.Text = string.Format(Localization.Strings.FenlaDex.BackupWindow.ProgressStatus,
                    progressValue * 100,
                    _totalWritedBytes / 1048576,
                    (Int32)(active),
                    Math.Abs(progressValue) < 0.000000001 ? 0 : (Int32)(active * (1 - progressValue) / progressValue));
                progressTxt.Text = _lastVideoFrameCameTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");

                UpdateAvailableSpace();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Cancelling the dialog keeps the previous folder.
        /// </summary>
        private void archFileNameDialogbtn_Click(object sender, RoutedEventArgs e)
        {
            var fbd = new Forms.FolderBrowserDialog { Description = Localization.Strings.FenlaDex.BackupWindow.SetOutputFolderDialogDesc };
            if (fbd.ShowDialog() == Forms.DialogResult.OK)
            {
                _outFolderPath = fbd.SelectedPath;
                archFileNameTxtBox.Text = fbd.SelectedPath;
                UpdateAvailableSpace();
            }
        }

        /// <summary>
        /// Acts only on a running backup that has not already been finished.
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            if (_started && !_stopped)
            {
                FinishBackup(Localization.Strings.FenlaDex.BackupWindow.BackupingIsStopped);
            }
        }

        /// <summary>
        /// Flags are changed first and the manager is disposed before the final status, flush and
        /// commit; CommitAndWait is given 10000. An empty msg, as when closing, skips the info box.
        /// The top panel is re-enabled last so a new backup can be set up.
        /// </summary>
        private void FinishBackup(string msg)
        {
            _stopped = true;
            _started = false;

            _archiveBackupManager?.Dispose();

            UpdateStatus(true);

            if (_writerArchive != null)
            {
                _writerArchive.GetSchedulerManager.WriteCachedData();
                _writerArchive.CommitAndWait(10000);
            }
            UpdateAvailableSpace();
            if (!string.IsNullOrEmpty(msg))
            {
                GUIcommon.ShowInfo(this, msg);
            }
            try
            {
                topPanel.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }
    }
}
