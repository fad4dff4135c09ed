/*
 * Hosts one camera cell that shows live or archived video for a single channel, along with the
 * controls around it. Assigning Description creates an H.264 or MJPEG displayer and starts a frame
 * buffer. Incoming frames go from SetPicture into the buffer, which calls SetFrame to queue them;
 * UpdatePicture takes one queued frame per call, draws it, and updates the timestamp label and
 * archive timeline. A two-second timer measures the time since the last frame and shows a loading
 * indicator or a no-connection banner. Archive navigation, channel changes and full-screen
 * switches are raised to the owner as ArchiveRequested, ChangeChannelRequested and
 * FullScreenRequested, while SetVisualState decides which menu items and buttons each layout
 * offers; Stop ends the timer, buffer and displayer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CameraView.Controls;
using CameraView.Controls.TimeLine;
using SolveTro;
using JetBrains.Annotations;
using SolveTro.Stat;

namespace CameraView.MelneDor
{
    public partial class ChannelContainer : UserControl, INotifyPropertyChanged
    {
        #region Constructors
        /// <summary>
        /// InitializeComponent runs first because the timer handler and the property setters touch
        /// named controls. Setting ArchiveSpeed to 1.0 also raises its PropertyChanged. Subscribing
        /// SetFrame to the buffer's SetPicture event is the link that moves buffered frames into
        /// the queue that UpdatePicture drains.
        /// </summary>
        public ChannelContainer()
        {
            InitializeComponent();
            StartCheckNoConnectionTimer();
            ArchiveSpeed = 1.0;

            _frameBuffer.SetPicture += SetFrame;
        }

        /// <summary>
        /// Subscribed on the main window so a click anywhere can close the speed list popup and the
        /// volume slider popup. The test compares runtime types, not instances: a sender of the
        /// same type as TbSpeed leaves the speed list open, and one of the same type as
        /// ActionsPanelSwitchSound leaves the slider open.
        /// </summary>
        private void RootVisualOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender.GetType() != TbSpeed.GetType())
            {
                SpeedsPopUp.IsOpen = false;
            }
            if (sender.GetType() != ActionsPanelSwitchSound.GetType())
            {
                ActionsPanelSwitchSound.SoundSliderPopUp.IsOpen = false;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Progress of the live stream for the current channel. The Description setter moves it to
        /// VideoRequested. The first non-null frame in SetPicture then moves it to BufferStarted,
        /// which switches the status text from requesting to buffering.
        /// </summary>
        private enum VideoStates
        {
            Empty,
            VideoRequested,
            BufferStarted,
            DisplayStarted
        }

        /// <summary>
        /// Layouts applied by SetVisualState; each value selects one branch there that shows,
        /// hides, enables or disables menu items and action buttons.
        /// </summary>
        private enum ContainerStates
        {
            NoChannel,
            Normal,
            FullScreen,
            Archive,
            Preview
        }

        private VideoStates _videoState = VideoStates.Empty;
        /// <summary>
        /// Environment.TickCount of the latest frame activity. It is refreshed by SetPicture, by
        /// SetFrame, and by UpdatePicture while a paused archive is shown; CheckNoConnection_Tick
        /// measures silence from it.
        /// </summary>
        private int _frameActivitiTickCount;
        /// <summary>
        /// TickCount at the moment a channel was assigned; it gives a new stream 30 seconds before
        /// the no-connection banner can appear.
        /// </summary>
        private int _startTickCount;
        /// <summary>
        /// Frames ready to display. SetFrame fills it and UpdatePicture takes at most one per call;
        /// every access locks the queue object itself.
        /// </summary>
        private readonly Queue<FrameInfo> _frameQueue = new Queue<FrameInfo>();
        /// <summary>
        /// Receives raw frames in SetPicture and hands them back through its SetPicture event to
        /// SetFrame. It also supplies the receive, buffer and frame delay figures shown by
        /// UpdateStat.
        /// </summary>
        private readonly FrameBuffer _frameBuffer = new FrameBuffer();
        /// <summary>
        /// Most recent buffered frame, read and written under _lockobj in SetFrame and
        /// UpdatePicture. UpdatePicture uses it only when the queue is empty and sets it to null
        /// after each display, so the same frame is not drawn again on the next call.
        /// </summary>
        private FrameInfo _lastFrame;
        /// <summary>
        /// Time of the frame last shown, taken from the displayer and converted with ToLocalTime
        /// wherever it is displayed. It is the start point for back, forward, speed and stop
        /// requests, and it appears in the end-of-archive label and in screenshot file names.
        /// </summary>
        private DateTime _lastTimeStamp;
        /// <summary>
        /// Gets the TickCount of each frame displayed in UpdatePicture; its Avg, Max and Min fill
        /// the displaying line of the debug statistics.
        /// </summary>
        private readonly TickCountFlowStatistics _frameDisplayStatistics = new TickCountFlowStatistics(5000.0, 5); // 5sec, 5 items

        /// <summary>
        /// Признак первого старта (первого кадра после старта воспроизведения).
        /// </summary>
        public bool FirstTimeStarted = true;


        /// <summary>
        /// Признак воспроизведения вперед/назад.
        /// </summary>
        public bool IsForward = true;

        /// <summary>
        /// Объект для синхронизации доступа к _lastFrame
        /// </summary>
        private readonly object _lockobj = new object();

        /// <summary>
        /// Отображатель кадров видео
        /// </summary>
        private IFrameDisplayer _frameDisplayer;
        #endregion

        #region Methods
        /// <summary>
        /// Таймер для проверки появления в интерфейсе надписи "Нет сигнала"
        /// </summary>
        private DispatcherTimer _checkNoConnectionDispatcherTimer;
        #endregion

        #region Properties

        /// <summary>
        /// Описание канала видеонаблюдения.
        /// </summary>
        private ChannelDescription _description;
        /// <summary>
        /// Assigning a channel resets the last frame, buffer and queue before anything else, so
        /// frames of the previous channel cannot reach the new displayer. A non-null value replaces
        /// the displayer, applies volume and rotation, restarts the buffer and shows the requesting
        /// status. Null disposes the displayer and shows the empty layout. Both paths hide the
        /// no-connection banner and clear the timestamp label.
        /// </summary>
        public ChannelDescription Description
        {
            get { return _description; }
            set
            {
                _description = value;

                _lastFrame = null;

                if (_frameBuffer != null) _frameBuffer.Clear();

                if (_frameQueue != null) _frameQueue.Clear();

                if (_description != null)
                {
                    ChannelName = _description.Name;
                    // Restarts the 30-second grace period checked by CheckNoConnection_Tick, so a
                    // freshly assigned channel is not reported as lost right away.
                    _startTickCount = Environment.TickCount;
                    LiLoadIndicator.StartAnimation();

                    CameraContainer.Children.Clear();

                    // The container was cleared just above, so after the Add below it holds only
                    // the new displayer; the old one is disposed before its reference is replaced.
                    if (null != _frameDisplayer) _frameDisplayer.Dispose();

                    _frameDisplayer = CreateFrameDisplayer(_description);
                    _frameDisplayer.SetVolume(ApplicationState.SoundVolume);
                    // The slider is set to the same global volume the new displayer just received,
                    // so the panel shows the level in effect.
                    ActionsPanelSwitchSound.SoundSlider.Value = ApplicationState.SoundVolume;

                    var displayerControl = _frameDisplayer as UserControl;
                    CameraContainer.Children.Add(displayerControl);
                    _frameDisplayer.SetRotationAngle(_description.GetRotationDegree());

                    // Only the H.264 displayer gets the unsupported-stream handler, which asks for
                    // this channel to be switched to MJPEG.
                    if (_frameDisplayer is H264Displayer)
                        _frameDisplayer.StreamNotSupported += frameDisplayer_StreamNotSupported;

                    if (null != _frameBuffer) _frameBuffer.Start();

                    _videoState = VideoStates.VideoRequested;

                    BufferStatus.Visibility = Visibility.Visible;
                    BufferStatusText.Text = Localization.Localization.RequestingStreamStatusString;
                    // SetVisualState(Normal) reads _description, which is why it is called only in
                    // this non-null branch.
                    SetVisualState(ContainerStates.Normal);
                }
                else
                {
                    ChannelName = "";
                    SetVisualState(ContainerStates.NoChannel);

                    CameraContainer.Children.Clear();
                    if (null != _frameDisplayer) _frameDisplayer.Dispose();

                    _frameDisplayer = null;
                }

                NoConnection.Visibility = Visibility.Collapsed;
                LblTimeStamp.Text = "";

                if (_frameDisplayer != null) _frameDisplayer.ResetZoom();

                // Removing the handler before adding it keeps exactly one subscription however
                // often Description is set; removing a handler that is not attached does nothing.
                Application.Current.MainWindow.MouseLeftButtonDown -= RootVisualOnMouseLeftButtonDown;
                Application.Current.MainWindow.MouseLeftButtonDown += RootVisualOnMouseLeftButtonDown;
                OnPropertyChanged(new PropertyChangedEventArgs("Description"));
            }
        }

        /// <summary>
        /// Asks ApplicationState.MelneDor.ChangeH264ToMjpeg to fall back to MJPEG for this channel.
        /// It reads Description.Id, so a channel must still be assigned when the displayer raises
        /// the event.
        /// </summary>
        private void frameDisplayer_StreamNotSupported(object sender, EventArgs e)
        {
            ApplicationState.MelneDor.ChangeH264ToMjpeg(Description.Id, null, 0, 0);
        }

        /// <summary>
        /// Picks the decoder from the channel's RequestH264 result: true gives H264Displayer, and
        /// anything else gives MjpegDisplay.
        /// </summary>
        private static IFrameDisplayer CreateFrameDisplayer(ChannelDescription chd)
        {
            if (chd.RequestH264())
                return new H264Displayer();

            return new MjpegDisplay();
        }

        /// <summary>
        /// Событие возникает при запросе смены текущего канала
        /// </summary>
        public event ChangeChannelRequestedEventHandler ChangeChannelRequested;
        /// <summary>
        /// Plain delegate fields rather than events. Handlers still attach with +=, and every place
        /// that raises them checks for null first.
        /// </summary>
        public EventHandler FullScreenRequested;
        public ArchiveRequestedEventHandler ArchiveRequested;
        public delegate void ChangeChannelRequestedEventHandler(object source, ChangeChannelRequestedEventArgs args);
        public delegate void ArchiveRequestedEventHandler(object source, ArchiveRequestedEventArgs args);

        /// <summary>
        /// Carries the channel the user picked. Guid.Empty asks the owner for no channel, as
        /// StopChannel sends when hiding a cell.
        /// </summary>
        public class ChangeChannelRequestedEventArgs : EventArgs
        {
            public Guid ChannelId = Guid.Empty;
        }

        /// <summary>
        /// Describes an archive request. StartTime defaults to one minute before the moment the
        /// args object is created, in UTC, so callers that leave it unset ask for the last minute.
        /// </summary>
        public class ArchiveRequestedEventArgs : EventArgs
        {
            public bool OneFrameOnly;
            public DateTime StartTime = DateTime.UtcNow - new TimeSpan(0, 1, 0);
            public double Speed = 1.0;
            public bool IsForward = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given args, or does nothing when there are no listeners.
        /// Every property setter here calls it with its own property name.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null) PropertyChanged(this, e);
        }

        private Boolean _selected;

        /// <summary>
        /// Показывает, находится ли канал в списке выбранных
        /// </summary>
        public Boolean Selected
        {
            get
            {
                return _selected;
            }
            // A selected cell uses the BigMargin resource for the name strip and the no-connection
            // banner, and any other cell uses SmallMargin. Both keys must resolve, because
            // unboxing a missing resource to Thickness throws.
            set
            {
                _selected = value;
                if (_selected)
                {
                    ChannelNameGrid.Margin = (Thickness)Resources["BigMargin"];
                    NoConnection.Margin = (Thickness)Resources["BigMargin"];
                }
                else
                {
                    ChannelNameGrid.Margin = (Thickness)Resources["SmallMargin"];
                    NoConnection.Margin = (Thickness)Resources["SmallMargin"];
                }
                OnPropertyChanged(new PropertyChangedEventArgs("Selected"));
            }
        }

        private Boolean _fullScreenMode;

        /// <summary>
        /// Полноэкранный режим
        /// </summary>
        public Boolean FullScreenMode
        {
            get
            {
                return _fullScreenMode;
            }
            set
            {
                _fullScreenMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FullScreenMode"));
            }
        }

        /// <summary>
        /// Set by the owner. While true, UserControl_MouseEnter does not show the select button
        /// over an empty cell.
        /// </summary>
        private bool _previewnMode;
        /// <summary>
        /// Признак режима 'предварительного просмотра' - когда ContainerPopup находится в AllChannelsContainer
        /// и функционал -  выберем канал, развернуть на весь экран ... недоступен, доступен только ChangeChannel
        /// </summary>
        public bool PreviewMode
        {
            get { return _previewnMode; }
            set
            {
                _previewnMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PreviewMode"));
            }
        }

        private Boolean _archiveMode;

        /// <summary>
        /// Режим воспроизведения архива.
        /// </summary>
        public Boolean ArchiveMode
        {
            get
            {
                return _archiveMode;
            }
            // True while the archive layout is active. Combined with ArchiveStopped it makes
            // SetPicture, SetFrame and UpdatePicture skip frames, and it blocks double-click full
            // screen.
            set
            {
                _archiveMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ArchiveMode"));
            }
        }

        private Double _archiveSpeed;

        /// <summary>
        /// Скорость воспроизведения архива.
        /// </summary>
        public Double ArchiveSpeed
        {
            get { return _archiveSpeed; }
            // Multiplier sent with each archive request and parsed from the speed list; for
            // example, choosing 0.5x stores 0.5.
            set
            {
                _archiveSpeed = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ArchiveSpeed"));
            }
        }

        private Boolean _archiveStoped;

        /// <summary>
        /// Остановлено ли воспроизведение архива.
        /// </summary>
        public Boolean ArchiveStopped
        {
            get { return _archiveStoped; }
            // Set by the stop button and by an end-of-archive frame, and cleared by RequestArchive
            // and GoToArchiveTime. While true, the no-connection check is skipped and choosing a
            // new speed only stores it.
            set
            {
                _archiveStoped = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ArchiveStopped"));
            }
        }

        private Boolean _oneFrameOnlyRequested;

        /// <summary>
        /// Требуется ли показать один кадр из архива.
        /// </summary>
        public Boolean OneFrameOnlyRequested
        {
            get { return _oneFrameOnlyRequested; }
            // True after a single archive frame was asked for. It keeps SetPicture from showing
            // the buffering status, lets UpdatePicture write the timestamp even when the displayer
            // cannot report one, and suspends the no-connection check.
            set
            {
                _oneFrameOnlyRequested = value;
                OnPropertyChanged(new PropertyChangedEventArgs("OneFrameOnlyRequested"));
            }
        }

        /// <summary>
        /// Запуск анимации индикатора загрузки.
        /// </summary>
        public void StartAnimation()
        {
            // Hides the video area while the loading indicator runs. Unlike StopAnimation it
            // touches the controls directly, so the caller must be on the UI thread.
            CameraContainer.Visibility = Visibility.Collapsed;
            LiLoadIndicator.StartAnimation();
        }

        /// <summary>
        /// Оставновка анимации индикатора загрузки.
        /// </summary>
        public void StopAnimation()
        {
            // Thread-Safe аремя, только Dispatcher
            Dispatcher.BeginInvoke(() =>
                                       {
                                           // Once the indicator stops, the video area is made
                                           // visible again, undoing StartAnimation.
                                           LiLoadIndicator.StopAnimation();
                                           if (null != CameraContainer) CameraContainer.Visibility = Visibility.Visible;
                                       });
        }

        private string _channelName;
        public string ChannelName
        {
            get
            {
                return _channelName;
            }
            set
            {
                _channelName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ChannelName"));
            }
        }

        private void ContextSelectChannelMunu_Click(object sender, RoutedEventArgs e)
        {
            ShowSelectChannelWindow();
        }

        /// <summary>
        /// Requests one paused frame that starts one minute back by the args default, without
        /// resetting ArchiveStopped. OneFrameOnlyRequested is set only in full-screen mode and is
        /// otherwise left as it was.
        /// </summary>
        private void ContextArchiveFullScreenMenuItem_OnClick(object sender, RoutedEventArgs args)
        {
            RequestArchiveNotPlay(new ArchiveRequestedEventArgs { OneFrameOnly = true });
            if (FullScreenMode)
            {
                OneFrameOnlyRequested = true;
            }
        }

        private void ContextSoundMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchSound();
        }

        /// <summary>
        /// Toggles the application-wide sound flag rather than a per-channel one. The new state
        /// goes first to the server through MelneDor.SwitchSoundOnCamera for this channel, then to
        /// the displayer, and then both icons are updated. A channel and displayer must exist.
        /// Turning sound on opens the volume slider popup, and turning it off closes it.
        /// </summary>
        private void SwitchSound()
        {
            bool newSoundStatus = !ApplicationState.IsSoundOn;

            ApplicationState.MelneDor.SwitchSoundOnCamera(Description.Id, SetPicture, newSoundStatus);

            _frameDisplayer.SwitchSound(newSoundStatus);
            ApplicationState.IsSoundOn = newSoundStatus;
            SoundContextMenuItemPicture.Source = newSoundStatus ? new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOn_a.png", UriKind.Relative)) : new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOff_a.png", UriKind.Relative));
            ActionsPanelSwitchSound.ActionsPanelSwitchSound.ImageSource = ApplicationState.IsSoundOn ? new Uri("/CameraView;component/Images/Sound/soundOn.png", UriKind.Relative) : new Uri("/CameraView;component/Images/Sound/soundOff.png", UriKind.Relative);
            ActionsPanelSwitchSound.SoundSliderPopUp.IsOpen = newSoundStatus;
        }

        /// <summary>
        /// Opens the channel picker preselected with the current channel, or with Guid.Empty for an
        /// empty cell; the choice is processed in wnd_Closed.
        /// </summary>
        private void ShowSelectChannelWindow()
        {
            var wnd = new Controls.SelectChannelWindow(Description != null ? Description.Id : Guid.Empty);
            wnd.Closed += wnd_Closed;
            wnd.Show();
        }

        /// <summary>
        /// DialogResult is a nullable bool, so only an explicit true forwards the chosen channel id
        /// through ChangeChannelRequested. The handler detaches itself afterwards, so the closed
        /// window keeps no reference back to this control.
        /// </summary>
        private void wnd_Closed(object sender, EventArgs args)
        {
            var wnd = (SelectChannelWindow)sender;
            if (wnd.DialogResult == true)
            {
                var mainArgs = new ChangeChannelRequestedEventArgs();
                mainArgs.ChannelId = wnd.SelectedChannelId;

                if (ChangeChannelRequested != null) ChangeChannelRequested(this, mainArgs);
            }
            wnd.Closed -= wnd_Closed;
        }

        /// <summary>
        /// Does nothing unless debug info is on. The text is rebuilt only while the display
        /// statistics are current within 5000 ms. Each number uses the 0.## format, so 12.3456
        /// prints as 12.35 and 4 prints as 4. Exceptions are logged, not thrown.
        /// </summary>
        public void UpdateStat()
        {
            if (!ApplicationState.ShowDebugInfo)
                return;

            try
            {
                _frameBuffer.UpdateStat();
                if (_frameDisplayStatistics.IsStatisticsActual(5000))
                {

                    // Запускаем в Dispatcher для thread-safe доступа к элементу интерфейса
                    Dispatcher.BeginInvoke(() =>
                        TbFps.Text = string.Format(
                            Localization.Localization.ReceivingStatString + " : \n" +
                            "Avg={0:0.##} Max={1:0.##} Min={2:0.##} \n" + 

                            Localization.Localization.BufferingStatString + ": \n" +
                            "Avg={3:0.##} Max={4:0.##} Min={5:0.##} \n" +

                            Localization.Localization.DisplayingStatString + ": \n" +
                            "Avg={6:0.##} Max={7:0.##} Min={8:0.##} \n" +

                            Localization.Localization.TimestampStatString + ": \n" +
                            "Avg={9:0.##} Max={10:0.##} Min={11:0.##} ",

                            _frameBuffer.GetReceiveAverageDelay(), _frameBuffer.GetReceiveMaxDelay(), _frameBuffer.GetReceiveMinDelay(),
                            _frameBuffer.GetBufferAverageDelay(), _frameBuffer.GetBufferaxDelay(), _frameBuffer.GetBufferMinDelay(),
                            _frameDisplayStatistics.Avg, _frameDisplayStatistics.Max, _frameDisplayStatistics.Min,
                            _frameBuffer.GetFrameAverageDelay(), _frameBuffer.GetFrameaxDelay(), _frameBuffer.GetFrameMinDelay()
                        ));
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Searches the XML text as a lowercase string instead of parsing it, so tag case does not
        /// matter. An Off tag hides the record indicator and an On tag shows it. Off is tested
        /// first, so text holding both tags leaves the indicator visible, and text holding neither
        /// leaves it unchanged.
        /// </summary>
        public void SetInfo(String xmlInfo)
        {

            Dispatcher.BeginInvoke(() =>
                                       {
                if (xmlInfo.ToLower().Contains("<ArchiveRecState>Off</ArchiveRecState>".ToLower()))
                    RecordIndicator.Visibility = Visibility.Collapsed;
                if (xmlInfo.ToLower().Contains("<ArchiveRecState>On</ArchiveRecState>".ToLower()))
                    RecordIndicator.Visibility = Visibility.Visible;
                                       });

        }

        /// <summary>
        /// Passes audio straight to the current displayer, so a channel must already be assigned.
        /// </summary>
        public void SetSoundFrame(SoundFrameInfo frame)
        {
            _frameDisplayer.SetSoundFrame(frame);
        }

        /// <summary>
        /// Entry point for incoming video frames. It stamps activity for the no-connection timer
        /// even when frame is null, and switches the status text to buffering on the first non-null
        /// frame of a live request (not a one-frame request). It then hands the frame to the buffer
        /// unless a stopped archive is showing. Drawing happens separately in UpdatePicture.
        /// </summary>
        public void SetPicture(FrameInfo frame)
        {
            try
            {
                _frameActivitiTickCount = Environment.TickCount;

                if (_videoState == VideoStates.VideoRequested
                    && !_oneFrameOnlyRequested
                    && frame != null)
                {
                    _videoState = VideoStates.BufferStarted;
                    Dispatcher.BeginInvoke(() =>
                    {
                        BufferStatus.Visibility = Visibility.Visible;
                        BufferStatusText.Text = Localization.Localization.BufferingStatusString;
                    });
                }


                lock (_frameBuffer)
                {
                    // Frames that arrive after a stop or an end-of-archive marker are dropped
                    // here, so the paused picture stays as it is.
                    if (ArchiveStopped && ArchiveMode)
                        return;

                    _frameBuffer.Add(frame);
                }

                // Вывод буфера на экран производится с помощью таймера в отдельном потоке 
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Posts the fragments to the timeline through the Dispatcher, so it can be called from a
        /// thread other than the UI thread.
        /// </summary>
        public void GotArciveFragments(object sender, GotArchiveFragmentsEventArgs args)
        {
            Dispatcher.BeginInvoke(() => ArchiveTimeLine.SetFragments(args.Fragments));
        }

        /// <summary>
        /// Установка кадра для дальнейшего вывода из очереди. 
        /// Кадры из очереди выводятся периодически.
        /// </summary>
        /// <param name="frame"> Кадр </param>
        private void SetFrame(FrameInfo frame)
        {
            try
            {
                _frameActivitiTickCount = Environment.TickCount;
                // Both the stopped-archive check and the two writes happen under _lockobj, the
                // same lock UpdatePicture takes to read _lastFrame. The queue lock is taken inside
                // it here, while UpdatePicture takes the two locks one after the other rather than
                // nested.
                lock (_lockobj)
                {
                    if (ArchiveStopped && ArchiveMode)
                        return;

                    _lastFrame = frame;
                    lock (_frameQueue)
                    {
                        _frameQueue.Enqueue(frame);
                    }
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        public void HidePicture()
        {
            try
            {
                // Collapses only the video area; a failure from the UI call is logged instead of
                // thrown.
                CameraContainer.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Обновление виджета камеры. Последовательность действий: 
        /// 1) Извлекается очередной кадр из очереди (или последний полученный кадр);
        /// 2) Извлеченный кадр выводится на экран;
        /// 3) Обновляется отметка времени на экране камеры и на шкале архива.
        /// </summary>
        public void UpdatePicture()
        {
            try
            {
                FrameInfo frameInfo;

                // Starts from _lastFrame and lets a queued frame replace it, so queued frames play
                // in order and _lastFrame is used only when the queue is empty.
                lock (_lockobj)
                {
                    frameInfo = _lastFrame;
                }
                lock (_frameQueue)
                {
                    // ShrinkQueue(20, 3) runs before the count check, so the frame taken is one
                    // that it leaves in the queue.
                    _frameQueue.ShrinkQueue(20, 3);
                    if (_frameQueue.Count > 0)
                        frameInfo = _frameQueue.Dequeue();
                }

                // While a stopped archive is showing, nothing is drawn and the activity stamp is
                // refreshed, so the still picture is not treated as lost signal.
                if (ArchiveStopped && ArchiveMode)
                {
                    _frameActivitiTickCount = Environment.TickCount;
                    return;
                }

                if (frameInfo == null || Description == null)
                    return;

                bool endOfArchive = frameInfo.EndOfArchive;

                // An end-of-archive marker shows the time of the previously displayed frame,
                // pauses playback through ArchiveStopped and clears the loading indicators. If the
                // marker also carries an image, that image is still drawn below, and when the
                // displayer can show a timestamp the label is then overwritten with the archive
                // time.
                if (endOfArchive)
                {
                    LblTimeStamp.Text = Localization.Localization.EndOfArchiveString + ": " + _lastTimeStamp.ToLocalTime().ToString("d MMMM yyyy H:mm:ss.fff");
                    ArchiveStopped = true;

                    LiLoadIndicator.StopAnimation();
                    BufferStatus.Visibility = Visibility.Collapsed;
                }

                var frame = frameInfo.Frame;
                // Frame infos without image data stop here, after the end-of-archive handling
                // above has already run.
                if (frame == null)
                    return;

                // The spinner and buffering status clear once the displayer can report a
                // timestamp, or when a single frame was requested.
                if (_frameDisplayer.CanShowTimestamp)
                {
                    LiLoadIndicator.StopAnimation();
                    BufferStatus.Visibility = Visibility.Collapsed;
                }

                if (_oneFrameOnlyRequested)
                {
                    LiLoadIndicator.StopAnimation();
                    BufferStatus.Visibility = Visibility.Collapsed;
                }

                // Every drawn frame hides the no-connection banner and reveals the video area
                // before the frame is handed to the displayer.
                NoConnection.Visibility = Visibility.Collapsed;

                if (CameraContainer != null)
                {
                    CameraContainer.Visibility = Visibility.Visible;
                }
                _frameDisplayer.SetFrame(frameInfo);


                // Each display adds a TickCount sample for the debug statistics, and the
                // displayer's current timestamp becomes _lastTimeStamp for later archive requests
                // and labels.
                _frameDisplayStatistics.Add(Environment.TickCount);
                _lastTimeStamp = _frameDisplayer.GetCurTimeStamp();

                // The debug label uses 'hh', the 12-hour clock without AM/PM, so 14:05 shows as
                // 02:05.
                if (ApplicationState.ShowDebugInfo)
                    if (_frameDisplayer.CanShowTimestamp)
                        LblTimeStampDebug.Text = _lastTimeStamp.ToString("yyyy.MM.dd-hh:mm:ss.fff");

                // Установка отметки времени на слайдере архива.
                _lastFrame = null;
                // Только при первом старте проигрывания.
                if (FirstTimeStarted && ArchiveMode)
                {
                    // Only on the first archive frame after FirstTimeStarted is set do the date
                    // picker, time picker and timeline jump to the shown time. This class only
                    // clears the flag.
                    DpDatePicker.SelectedDate = _lastTimeStamp.ToLocalTime();
                    TpTimePicker.Value = _lastTimeStamp.ToLocalTime();
                    ArchiveTimeLine.SetCurrentTime(_lastTimeStamp.ToLocalTime());
                    FirstTimeStarted = false;
                }

                // The format 'd MMMM yyyy H:mm:ss.fff' uses 24-hour time and the current culture's
                // month name. In archive mode the label gets the archive prefix and the timeline
                // cursor moves along with each frame.
                if (_frameDisplayer.CanShowTimestamp ||
                    OneFrameOnlyRequested)
                {
                    if (ArchiveMode)
                    {
                        LblTimeStamp.Text = Localization.Localization.ArchiveString + ": " + _lastTimeStamp.ToLocalTime().ToString("d MMMM yyyy H:mm:ss.fff");
                        ArchiveTimeLine.SetCurrentTime(_lastTimeStamp.ToLocalTime());
                    }
                    else
                        LblTimeStamp.Text = _lastTimeStamp.ToLocalTime().ToString("d MMMM yyyy H:mm:ss.fff");
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        public void EnableFullScreenView()
        {
            // Live full-screen layout: clears archive mode, sets full-screen mode and applies the
            // FullScreen branch of SetVisualState. That branch reads _description, so a channel
            // must be assigned.
            ArchiveMode = false;
            FullScreenMode = true;
            SetVisualState(ContainerStates.FullScreen);
        }

        public void EnableArchiveFullScreenView()
        {
            // Archive layout: sets archive mode, clears full-screen mode and applies the Archive
            // branch, which shows the timeline and also needs an assigned channel.
            ArchiveMode = true;
            FullScreenMode = false;
            SetVisualState(ContainerStates.Archive);
        }

        public void EnablePreviewView()
        {
            // Preview changes only the context menu and the select button; ArchiveMode and
            // FullScreenMode keep their values.
            SetVisualState(ContainerStates.Preview);
        }

        private void ContextHideMenuItem_Click(object sender, RoutedEventArgs e)
        {
            StopChannel();
        }

        /// <summary>
        /// Stops the loading indicators and raises ChangeChannelRequested with Guid.Empty, asking
        /// the owner for no channel in this cell.
        /// </summary>
        private void StopChannel()
        {
            LiLoadIndicator.StopAnimation();
            BufferStatus.Visibility = Visibility.Collapsed;
            if (ChangeChannelRequested != null)
                ChangeChannelRequested(this, new ChangeChannelRequestedEventArgs { ChannelId = Guid.Empty });
        }

        private void ContextFullScreenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            StartFullScreen();
        }

        private void StartFullScreen()
        {
            // Raises FullScreenRequested only when a channel is assigned and a handler is
            // attached.
            if (Description != null && FullScreenRequested != null)
            {
                FullScreenRequested(this, new EventArgs());
            }
        }

        private void StartCheckNoConnectionTimer()
        {
            try
            {
                // Activity is stamped before the first tick, so the first check measures from
                // construction rather than from zero.
                _frameActivitiTickCount = Environment.TickCount;

                _checkNoConnectionDispatcherTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 2) };
                _checkNoConnectionDispatcherTimer.Tick += CheckNoConnection_Tick;
                _checkNoConnectionDispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Runs every two seconds. More than 20 s of silence, on a channel assigned more than 30 s
        /// ago, shows the no-connection banner; otherwise, more than 10 s of silence restarts the
        /// loading indicator. For example, with the channel set at 0 s and the last frame at 5 s:
        /// at 26 s the silence is 21 s but the channel is only 26 s old, so only the indicator
        /// starts; at 32 s both limits pass and the banner appears. Subtracting TickCount values as
        /// ints gives the right gap across wraparound in unchecked arithmetic.
        /// </summary>
        public void CheckNoConnection_Tick(object o, EventArgs sender)
        {
            if (ArchiveStopped || OneFrameOnlyRequested) // One Frame requested over archive already stopped
                return;

            if ((Environment.TickCount - _frameActivitiTickCount) > 20000 && _description != null &&
                (Environment.TickCount - _startTickCount) > 30000)
            {
                NoConnection.Visibility = Visibility.Visible;
                BufferStatus.Visibility = Visibility.Collapsed;
            }
            else if ((Environment.TickCount - _frameActivitiTickCount) > 10000 && _description != null)
            {
                LiLoadIndicator.StartAnimation();
            }
        }

        private void ArchiveBack_Button_Click(object sender, RoutedEventArgs e)
        {
            // Plays backward from the last shown frame at the current speed. RequestArchive then
            // clears the paused state and moves the pickers to that start time.
            IsForward = false;
            RequestArchive(new ArchiveRequestedEventArgs() { Speed = _archiveSpeed, IsForward = IsForward, StartTime = _lastTimeStamp });
        }

        private void ArchiveForward_Button_Click(object sender, RoutedEventArgs e)
        {
            // Same request as the back button, with the direction set forward.
            IsForward = true;
            RequestArchive(new ArchiveRequestedEventArgs() { Speed = _archiveSpeed, IsForward = IsForward, StartTime = _lastTimeStamp });
        }

        private void ArchiveSpeed_TextBox_Click(object sender, MouseButtonEventArgs e)
        {
            // Fills the speed list each time it opens, and marks the click handled so the main
            // window's click handler does not close the popup straight away.
            LbSpeeds.ItemsSource = new List<String> { "0.1x", "0.2x", "0.5x", "1x", "2x", "5x", "10x", "20x" };

            SpeedsPopUp.IsOpen = true;
            e.Handled = true;
        }

        private void ArchiveLbSpeeds_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LbSpeeds.SelectedItem == null)
                return;

            // Takes the first number in the chosen text: the pattern reads '0.5x' as 0.5, '10x' as
            // 10 and '1x' as 1. The invariant culture keeps the dot as the decimal separator
            // whatever the locale.
            var rg = new System.Text.RegularExpressions.Regex(@"\d+\.?\d?");
            var matches = rg.Matches(LbSpeeds.SelectedItem.ToString());
            var speed = matches[0].ToString();

            ArchiveSpeed = Double.Parse(speed, CultureInfo.InvariantCulture);

            // Playback restarts at the new speed from the last shown frame only while it is
            // running; a paused or single-frame view just keeps the value for the next request.
            if (!ArchiveStopped && !OneFrameOnlyRequested)
                RequestArchive(new ArchiveRequestedEventArgs { Speed = _archiveSpeed, IsForward = IsForward, StartTime = _lastTimeStamp });

            SpeedsPopUp.IsOpen = false;
        }

        /// <summary>
        /// Common path for play requests. It raises ArchiveRequested when a channel and a listener
        /// exist, then marks playback as running, copies the one-frame flag from args and shows the
        /// start time in local time in both pickers. These state changes happen even when no
        /// request was raised.
        /// </summary>
        private void RequestArchive(ArchiveRequestedEventArgs args)
        {
            try
            {
                if (Description != null && ArchiveRequested != null)
                {
                    ArchiveRequested(this, args);
                }

                ArchiveStopped = false;
                OneFrameOnlyRequested = args.OneFrameOnly;

                TpTimePicker.Value = args.StartTime.ToLocalTime();
                DpDatePicker.SelectedDate = args.StartTime.ToLocalTime();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Joins the date part of the date picker with the time of day of the time picker; an empty
        /// picker falls back to the components of DateTime.UtcNow. The combined value has an
        /// unspecified kind, which ToUniversalTime treats as local time, so 14:30:15.250 on the
        /// chosen day becomes that local moment in UTC.
        /// </summary>
        private DateTime GetSelectedTime()
        {
            var archiveDate = DateTime.UtcNow;
            if (DpDatePicker.SelectedDate != null)
                archiveDate = (DateTime)DpDatePicker.SelectedDate;

            var archiveTime = DateTime.UtcNow;
            if (TpTimePicker.Value != null)
                archiveTime = (DateTime)TpTimePicker.Value;

            var archiveDateTime =
                new DateTime(archiveDate.Year, archiveDate.Month, archiveDate.Day,
                             archiveTime.Hour, archiveTime.Minute, archiveTime.Second, archiveTime.Millisecond);

            return archiveDateTime.ToUniversalTime();
        }

        private void ArchiveGoToTime_Button_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to the moment picked in the date and time pickers as a single frame.
            GoToArchiveTime(GetSelectedTime());
        }

        private void ArchiveStop_Button_Click(object sender, RoutedEventArgs e)
        {
            // The flags are set before the request so frames arriving in the meantime are dropped.
            // A speed-0 request at the last shown time is then sent through RequestArchiveNotPlay
            // rather than RequestArchive, which would clear ArchiveStopped.
            OneFrameOnlyRequested = false;
            ArchiveStopped = true;
            var archiveDate = _lastTimeStamp;
            RequestArchiveNotPlay(new ArchiveRequestedEventArgs { Speed = 0, StartTime = archiveDate });
        }

        /// <summary>
        /// Sends an archive request that leaves ArchiveStopped and OneFrameOnlyRequested as the
        /// caller set them. It restyles the time picker with the application resource
        /// TimeUpDownBlack and shows the start time before raising the event.
        /// </summary>
        private void RequestArchiveNotPlay(ArchiveRequestedEventArgs args)
        {
            TpTimePicker.TimeUpDownStyle = Application.Current.Resources["TimeUpDownBlack"] as Style;
            TpTimePicker.Value = args.StartTime.ToLocalTime();
            DpDatePicker.SelectedDate = args.StartTime.ToLocalTime();

            if (Description != null && ArchiveRequested != null)
            {
                ArchiveRequested(this, args);
            }
        }

        /// <summary>
        /// Stops the no-connection timer, detaches from the main window, stops the frame buffer,
        /// and resets and disposes the displayer.
        /// </summary>
        public void Stop()
        {
            if (_checkNoConnectionDispatcherTimer != null)
                _checkNoConnectionDispatcherTimer.Stop();

            Application.Current.MainWindow.MouseLeftButtonDown -= RootVisualOnMouseLeftButtonDown;

            _frameBuffer.Stop();

            if (_frameDisplayer != null)
            {
                _frameDisplayer.ResetZoom();
                _frameDisplayer.Dispose();
            }
        }

        private void ActionsPanelHideChannel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StopChannel();

            // After hiding the channel, the select button is shown at once so the emptied cell can
            // be refilled.
            BtnSelectChannel.Visibility = Visibility.Visible;
        }

        private void ActionsPanelSelectChannel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BtnSelectChannel.Visibility = Visibility.Collapsed;
            ShowSelectChannelWindow();
            // Marked handled so handlers further up, including the main window's popup-closing
            // handler, do not also process this click.
            e.Handled = true;
        }

        private void ActionsPanelFullScreen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartFullScreen();
            e.Handled = true;
        }

        private void ActionsPanelArchive_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the archive as a single frame at normal speed; StartTime keeps its default of
            // one minute before now.
            RequestArchive(new ArchiveRequestedEventArgs { IsForward = true, Speed = 1, OneFrameOnly = true });
            e.Handled = true;
        }

        private void ActionsPanelWatch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartFullScreen();
            e.Handled = true;
        }

        private void ActionsPanelScreen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TakeScreenshot();
        }

        private void ContextScreenshotMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TakeScreenshot();
        }

        /// <summary>
        /// Asks the displayer for JPEG bytes first and returns if there are none, so the save
        /// dialog never opens without an image. The suggested name is the channel name, with
        /// invalid path characters trimmed from its ends only, plus the local time of the last
        /// frame; 'hh' is the 12-hour clock, so 14:05:09.123 becomes 02.05.09.123. Errors from the
        /// dialog or the write are logged.
        /// </summary>
        private void TakeScreenshot()
        {
            var dialog = new SaveFileDialog()
            {
                DefaultExt = ".jpg",
                Filter = Localization.Localization.ImageFilesFilter + " (*.jpg) | *.jpg",
                FilterIndex = 1
            };

            var jpgFrame = _frameDisplayer.TakeScreenshot();
            if (jpgFrame == null)
                return;

            dialog.FileName = _channelName.Trim(Path.GetInvalidPathChars()).Trim() + " " + 
                _lastTimeStamp.ToLocalTime().ToString("yyyy_MM_dd hh.mm.ss.fff") + ".jpg";

            try
            {
                var dialogResult = dialog.ShowDialog();
                if (dialogResult == true)
                {
                    using (var fileStream = dialog.OpenFile())
                    {
                        fileStream.Write(jpgFrame, 0, jpgFrame.Length);
                        fileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Applies one layout by showing or hiding named menu items and action buttons, while the
        /// debug panels follow ShowDebugInfo in every state. Normal, Archive and FullScreen read
        /// _description and need an assigned channel. Preview changes only the context menu and the
        /// select button and leaves every other control as the previous state set it.
        /// </summary>
        private void SetVisualState(ContainerStates state)
        {
            if (ApplicationState.ShowDebugInfo)
            {
                GridFps.Visibility = Visibility.Visible;
                GridTimeStampDebug.Visibility = Visibility.Visible;
            }
            else
            {
                GridFps.Visibility = Visibility.Collapsed;
                GridTimeStampDebug.Visibility = Visibility.Collapsed;
            }

            switch (state)
            {
                case ContainerStates.Normal:
                    VisualStateManager.GoToState(this, "Normal", false);

                    BtnSelectChannel.Visibility = Visibility.Collapsed;

                    ContextHideMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelHideChannel.Visibility = Visibility.Visible;
                    ContextHideSeparator.Visibility = Visibility.Visible;

                    ContextFullScreenMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelFullScreen.Visibility = Visibility.Visible;

                    ContextArchiveFullScreenMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelArchive.Visibility = Visibility.Visible;

                    ContextSelectChannelMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelSelectChannel.Visibility = Visibility.Visible;
                    ContextSelectChannelSeparator.Visibility = Visibility.Visible;

                    ActionsPanelWatch.Visibility = Visibility.Collapsed;

                    ContextScreenshotMenuItem.Visibility = Visibility.Visible;
                    // The archive entry is enabled only when both IsArchivingEnabled and
                    // AllowedArchive are true for the channel; otherwise the menu item is disabled
                    // and the panel button hidden.
                    if (_description.IsArchivingEnabled && _description.AllowedArchive)
                    {
                        ContextArchiveFullScreenMenuItem.IsEnabled = true;
                        VisualStateManager.GoToState(ContextArchiveFullScreenMenuItem, "Normal", true);
                        ActionsPanelArchive.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ContextArchiveFullScreenMenuItem.IsEnabled = false;
                        VisualStateManager.GoToState(ContextArchiveFullScreenMenuItem, "Disabled", true);
                        ActionsPanelArchive.Visibility = Visibility.Collapsed;
                    }

                    ContextSoundMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelSwitchSound.Visibility = Visibility.Collapsed;
                    break;

                case ContainerStates.NoChannel:

                    VisualStateManager.GoToState(this, "NoChannel", false);

                    ContextHideMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelHideChannel.Visibility = Visibility.Collapsed;
                    ContextHideSeparator.Visibility = Visibility.Collapsed;

                    ContextFullScreenMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelFullScreen.Visibility = Visibility.Collapsed;

                    ContextArchiveFullScreenMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelArchive.Visibility = Visibility.Collapsed;

                    ContextSelectChannelMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelSelectChannel.Visibility = Visibility.Visible;
                    ContextSelectChannelSeparator.Visibility = Visibility.Visible;

                    ActionsPanelWatch.Visibility = Visibility.Collapsed;

                    ContextScreenshotMenuItem.Visibility = Visibility.Collapsed;
                    BufferStatus.Visibility = Visibility.Collapsed;
                    RecordIndicator.Visibility = Visibility.Collapsed;

                    ContextSoundMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelSwitchSound.Visibility = Visibility.Collapsed;

                    break;
                case ContainerStates.Archive:

                    VisualStateManager.GoToState(this, "Archive", true);

                    TbChannelName.FontSize = 16;
                    // Before layout ActualWidth is 0, so the name gets a fixed limit of 300; after
                    // layout the limit is a third of the width, so 1200 gives 400.
                    TbChannelName.MaxWidth = ActualWidth < 0.1 ? 300 : ActualWidth / 3.0;

                    BtnSelectChannel.Visibility = Visibility.Collapsed;

                    ContextHideMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelHideChannel.Visibility = Visibility.Collapsed;
                    ContextHideSeparator.Visibility = Visibility.Collapsed;

                    ContextFullScreenMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelFullScreen.Visibility = Visibility.Collapsed;

                    ContextArchiveFullScreenMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelArchive.Visibility = Visibility.Collapsed;

                    ContextSelectChannelMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelSelectChannel.Visibility = Visibility.Collapsed;
                    ContextSelectChannelSeparator.Visibility = Visibility.Collapsed;

                    ContextWatchFullScreenMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelWatch.Visibility = Visibility.Visible;

                    ContextScreenshotMenuItem.Visibility = Visibility.Visible;
                    ActionsScreenshot.Visibility = Visibility.Visible;
                    ArchiveTimeLine.Visibility = Visibility.Visible;
                    RecordIndicator.Visibility = Visibility.Collapsed;
                    ContextSoundMenuItem.Visibility = Visibility.Visible;
                    // Archive sound needs the channel's IsSoundArchivingEnabled flag and the user
                    // group's CanReceiveSound, where null counts as false. The early return has
                    // the same effect as break, since nothing follows the switch.
                    if (_description.IsSoundArchivingEnabled
                        && ApplicationState.MelneDor.UserGroup.CanReceiveSound.GetValueOrDefault())
                    {
                        ContextSoundMenuItem.IsEnabled = true;
                        VisualStateManager.GoToState(ContextSoundMenuItem, "Normal", true);
                        SoundContextMenuItemPicture.Source = ApplicationState.IsSoundOn
                                                                 ? new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOn_a.png", UriKind.Relative))
                                                                 : new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOff_a.png", UriKind.Relative));
                        ActionsPanelSwitchSound.Visibility = Visibility.Visible;

                        ActionsPanelSwitchSound.ActionsPanelSwitchSound.ImageSource = ApplicationState.IsSoundOn
                                                                                          ? new Uri(
                                                                                                "/CameraView;component/Images/Sound/soundOn.png",
                                                                                                UriKind.Relative)
                                                                                          : new Uri(
                                                                                                "/CameraView;component/Images/Sound/soundOff.png",
                                                                                                UriKind.Relative);
                        return;
                    }
                    else
                    {
                        ContextSoundMenuItem.IsEnabled = false;
                        VisualStateManager.GoToState(ContextSoundMenuItem, "Disabled", true);
                        SoundContextMenuItemPicture.Source = new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOff_a.png", UriKind.Relative));
                        ActionsPanelSwitchSound.Visibility = Visibility.Collapsed;
                    }
                    break;

                case ContainerStates.FullScreen:

                    VisualStateManager.GoToState(this, "FullScreen", false);

                    TbChannelName.FontSize = 16;
                    TbChannelName.MaxWidth = ActualWidth < 0.1 ? 300 : ActualWidth / 3.0;

                    BtnSelectChannel.Visibility = Visibility.Collapsed;

                    ContextHideMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelHideChannel.Visibility = Visibility.Collapsed;
                    ContextHideSeparator.Visibility = Visibility.Collapsed;

                    ContextFullScreenMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelFullScreen.Visibility = Visibility.Collapsed;

                    ContextArchiveFullScreenMenuItem.Visibility = Visibility.Visible;
                    ActionsPanelArchive.Visibility = Visibility.Visible;

                    ContextSelectChannelMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelSelectChannel.Visibility = Visibility.Collapsed;
                    ContextSelectChannelSeparator.Visibility = Visibility.Collapsed;

                    ContextWatchFullScreenMenuItem.Visibility = Visibility.Collapsed;
                    ActionsPanelWatch.Visibility = Visibility.Collapsed;

                    ActionsScreenshot.Visibility = Visibility.Visible;
                    ContextScreenshotMenuItem.Visibility = Visibility.Visible;
                    ArchiveTimeLine.Visibility = Visibility.Collapsed;
                    // Leaving the archive for the live view hides the timeline and clears it.
                    ArchiveTimeLine.Clear();

                    if (_description.IsArchivingEnabled && _description.AllowedArchive)
                    {
                        ContextArchiveFullScreenMenuItem.IsEnabled = true;
                        VisualStateManager.GoToState(ContextArchiveFullScreenMenuItem, "Normal", true);
                        ActionsPanelArchive.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ContextArchiveFullScreenMenuItem.IsEnabled = false;
                        VisualStateManager.GoToState(ContextArchiveFullScreenMenuItem, "Disabled", true);
                        ActionsPanelArchive.Visibility = Visibility.Collapsed;
                    }

                    ContextSoundMenuItem.Visibility = Visibility.Visible;
                    // Live sound checks the channel's IsSoundOn flag instead of the archive flag;
                    // the icon handling matches the Archive branch.
                    if (_description.IsSoundOn
                        && ApplicationState.MelneDor.UserGroup.CanReceiveSound.GetValueOrDefault())
                    {
                        ContextSoundMenuItem.IsEnabled = true;
                        VisualStateManager.GoToState(ContextSoundMenuItem, "Normal", true);
                        SoundContextMenuItemPicture.Source = ApplicationState.IsSoundOn
                                                                 ? new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOn_a.png", UriKind.Relative))
                                                                 : new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOff_a.png", UriKind.Relative));
                        ActionsPanelSwitchSound.Visibility = Visibility.Visible;
                        ActionsPanelSwitchSound.ActionsPanelSwitchSound.ImageSource = ApplicationState.IsSoundOn
                                                                                          ? new Uri(
                                                                                                "/CameraView;component/Images/Sound/soundOn.png",
                                                                                                UriKind.Relative)
                                                                                          : new Uri(
                                                                                                "/CameraView;component/Images/Sound/soundOff.png",
                                                                                                UriKind.Relative);
                        return;
                    }
                    else
                    {
                        ContextSoundMenuItem.IsEnabled = false;
                        VisualStateManager.GoToState(ContextSoundMenuItem, "Disabled", true);
                        SoundContextMenuItemPicture.Source = new BitmapImage(new Uri("/CameraView;component/Images/Sound/soundOff_a.png", UriKind.Relative));
                        ActionsPanelSwitchSound.Visibility = Visibility.Collapsed;
                    }
                    break;

                case ContainerStates.Preview:

                    // Preview turns off the whole context menu and hides the select button.
                    ContextMenu.IsEnabled = false;
                    ContextMenu.Visibility = Visibility.Collapsed;
                    BtnSelectChannel.Visibility = Visibility.Collapsed;

                    break;
            }

        }

        private void ActionsPanelGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the actions panel are marked handled so handlers higher in the element
            // tree do not receive them.
            e.Handled = true;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The select button appears on hover only for an empty cell outside preview mode;
            // MouseLeave hides it again for any empty cell.
            if (Description == null && !PreviewMode)
                BtnSelectChannel.Visibility = Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Description == null)
                BtnSelectChannel.Visibility = Visibility.Collapsed;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click count above one is a double-click; it requests full screen for an assigned
            // channel unless the archive is shown.
            if (e.ClickCount > 1)
            {
                if (Description != null && FullScreenRequested != null && !ArchiveMode)
                {
                    FullScreenRequested(this, new EventArgs());
                }
            }
        }

        private void ArchiveTimeLine_OnTimeSelected(object source, TimeSelectedEventArgs args)
        {
            GoToArchiveTime(args.SelectedTime);
        }

        private void GoToArchiveTime(DateTime time)
        {
            // Shared by the go-to button and the timeline. It marks a single-frame, unpaused
            // request and sends it at the current speed and direction through
            // RequestArchiveNotPlay, which keeps these flags as set here.
            OneFrameOnlyRequested = true;
            ArchiveStopped = false;
            var archiveDate = time;
            RequestArchiveNotPlay(new ArchiveRequestedEventArgs
                                      {
                                          Speed = _archiveSpeed,
                                          IsForward = IsForward,
                                          StartTime = archiveDate,
                                          OneFrameOnly = true
                                      });
        }

        private void ClipContainer_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the clip rectangle equal to the container's new size, so content outside its
            // bounds is cut off.
            ClipBounds.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
        }

        private void ActionsPanelSwitchSound_OnSoundSwitched(object sender, EventArgs e)
        {
            SwitchSound();
        }

        private void ActionsPanelSwitchSound_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Volume changes go straight to the displayer and are ignored with no channel
            // assigned; the Description setter applies ApplicationState.SoundVolume to each new
            // displayer.
            if (_frameDisplayer != null)
            {
                _frameDisplayer.SetVolume(e.NewValue);
            }
        }
        #endregion
    }
}
