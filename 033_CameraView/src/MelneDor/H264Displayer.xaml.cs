/*
 * Shows a camera picture that arrives as JPEG or H264 frames, and plays its sound. SetFrame checks
 * the first bytes of each frame. JPEG frames are shown in an image until H264 playback begins.
 * H264 frames are held back until a NAL type 7 frame arrives; that frame also supplies the
 * resolution, and an oversized resolution raises StreamNotSupported. A 50 ms timer shows buffering
 * text and gives up after a timeout. A listener on the player's Position detects when playback
 * starts and takes the timestamps, and the stretch mode is chosen again as frames arrive.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CameraView.MelneDor;
using CameraView.Localization;
using SolveTro;
using SolveTro.Sound;

namespace CameraView.MelneDor
{
    public partial class H264Displayer : UserControl, IFrameDisplayer, IDisposable
    {
        /// <summary>
        /// H264 frames go into this source, which VideoDisplay plays. Its resolution is set once,
        /// from the first accepted NAL type 7 frame.
        /// </summary>
        private readonly MelneDorMediaStreamSource _h264VideoSource = new MelneDorMediaStreamSource();
        private readonly CallevelGorizontAudioMediaStreamSource _audioSource = new CallevelGorizontAudioMediaStreamSource();
        /// <summary>
        /// Runs every 50 ms from construction until playback starts, H264 is given up, or the
        /// control is disposed.
        /// </summary>
        private readonly DispatcherTimer _displayStatusChecktimer = new DispatcherTimer();

        /// <summary>
        /// Limit on width times height. For example, 1920x1080 is 2,073,600 pixels and passes,
        /// while 2048x1536 is 3,145,728 pixels and makes ParseResolution request a fallback.
        /// </summary>
        private const double MaxResolution = 2202009.6;
        /// <summary>
        /// Measured in milliseconds from _firstInitInfoReceivedTick, the arrival of the first NAL
        /// type 7 frame.
        /// </summary>
        private const int MaxFrameDisplayTimeoutMs = 10000;
        /// <summary>
        /// StreamNotSupported fires only after the 10 second timeout and only once this many
        /// frames have been fed. The counter stops rising at this value, so the count must
        /// reach it through the check below.
        /// </summary>
        private const int MaxMediaElementFrameBuffer = 100;

        /// <summary>
        /// Reports changes to VideoDisplay's Position. listener_ValueChanged uses them both to
        /// detect the start of playback and to advance _timeStamp.
        /// </summary>
        private readonly DependencyPropertyChangedListener _listener;
        /// <summary>
        /// Set once Position first moves off zero. From then on, JPEG frames are no longer shown
        /// and the status timer stops.
        /// </summary>
        volatile bool _startedDisplaying   = false;
        volatile bool _canShowTimestamp = false;
        /// <summary>
        /// Milliseconds between the first NAL type 7 frame and the start of playback; it stays 0
        /// until then.
        /// </summary>
        private int _delay = 0;
        private ApplicationState.RatioSettings _ratio;
        /// <summary>
        /// The last decoded JPEG. In auto ratio mode its pixel size takes priority over the H264
        /// dimensions.
        /// </summary>
        private BitmapImage _lastJpeg;
        /// <summary>
        /// Set once a NAL type 7 frame has been handled. Until then, H264 frames are dropped and
        /// the timeout cannot fire.
        /// </summary>
        volatile bool _receivedIFrame = false;
        /// <summary>
        /// Set when the H264 resolution is over MaxResolution. TakeScreenshot then returns
        /// _lastFrame, and a later JPEG frame enables timestamps.
        /// </summary>
        volatile bool _cantDecodeH264 = false;
        /// <summary>
        /// Counts H264 frames fed to the source, capped at MaxMediaElementFrameBuffer.
        /// </summary>
        int _h264StartFrameCount = 0;
        private int _firstInitInfoReceivedTick = 0;

        /// <summary>
        /// The picture's timestamp, taken from the JPEG frame or dequeued from the H264 source
        /// whenever Position changes.
        /// </summary>
        private DateTime _timeStamp;

        private int _videoWidth;
        private int _videoHeight;
        /// <summary>
        /// The last JPEG frame received before playback began; TakeScreenshot returns its raw bytes
        /// once H264 has been given up.
        /// </summary>
        private FrameInfo _lastFrame;
        /// <summary>
        /// Rotation in degrees. It is applied by SetRotation on each incoming H264 frame, not when
        /// it is set.
        /// </summary>
        private int _rotationAngle;
        /// <summary>
        /// Starts the status timer and connects both stream sources to their players before any
        /// frame arrives. The debug grids are shown only when ShowDebugInfo is on.
        /// </summary>
        public H264Displayer()
        {
            InitializeComponent();
            VideoDisplay.Stop();

            _listener = DependencyPropertyChangedListener.Create(VideoDisplay, "Position");
            _listener.ValueChanged += listener_ValueChanged;

            _displayStatusChecktimer.Interval = TimeSpan.FromMilliseconds(50);
            _displayStatusChecktimer.Tick += DisplayStatusChecktimerTick;
            _displayStatusChecktimer.Start();

            _audioSource.BufferLength = 1000;

            VideoDisplay.SetSource(_h264VideoSource);
            AdjustRatio();

            if (ApplicationState.ShowDebugInfo)
            {
                StateGrid.Visibility = Visibility.Visible;
                DebugGrid.Visibility = Visibility.Visible;
            }
            SoundPlayer.SetSource(_audioSource);
        }

        public DateTime GetCurTimeStamp()
        {
            return _timeStamp;
        }

        public event EventHandler StreamNotSupported;

        /// <summary>
        /// Only stores the angle; it takes effect on the next H264 frame.
        /// </summary>
        public void SetRotationAngle(int angle)
        {
            _rotationAngle = angle;
        }

        /// <summary>
        /// The scales multiply, so repeated calls compound: two calls with 2.0 give a 4x zoom. The
        /// center is replaced on each call.
        /// </summary>
        public void Zoom(Point center, double scaleX, double scaleY)
        {
            ZoomScale.CenterX = center.X;
            ZoomScale.CenterY = center.Y;
            ZoomScale.ScaleX *= scaleX;
            ZoomScale.ScaleY *= scaleY;
        }

        public ScaleTransform GetScaleTransform()
        {
            return ZoomScale;
        }

        public void ResetZoom()
        {
            ZoomScale.ScaleX = 1.0;
            ZoomScale.ScaleY = 1.0;
            ZoomScale.CenterX = 0;
            ZoomScale.CenterY = 0;
        }

        public void SwitchSound(bool soundOn)
        {
            if (soundOn)
            {
                SoundPlayer.Play();
            }
            else
            {
                SoundPlayer.Stop();
            }
            
        }

        public void SetVolume(double volume)
        {
            SoundPlayer.Volume = volume;
        }

        /// <summary>
        /// If H264 was given up and a JPEG is held, returns that JPEG's bytes. Otherwise renders
        /// VideoDisplay at its current size into a 96 dpi Pbgra32 bitmap and JPEG-encodes it. Any
        /// exception, such as a zero-sized control, yields null.
        /// </summary>
        public byte[] TakeScreenshot()
        {     
            try
            {
                if(_cantDecodeH264 && _lastFrame != null)
                    return _lastFrame.Frame;

                var bitmap = new RenderTargetBitmap((int)VideoDisplay.ActualWidth, (int)VideoDisplay.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(VideoDisplay);
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                var fs = new MemoryStream();
                encoder.Save(fs);
                return fs.ToArray();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Rotates about the control's center. For any angle other than 0 or 180 it also rescales
        /// to swap the aspect. With Fill on a 400x300 control, scale is 0.75, so ScaleX is 1.333
        /// and ScaleY is 0.75. Otherwise both scales equal height over width of the video, for
        /// example 0.5625 for 1920x1080.
        /// </summary>
        private void SetRotation()
        {
            //no need to change anything
            if (_rotationAngle == 0)
                return;

            double controlWidth = ChannelContainerManager.FindWidth(this);
            double controlHeight = ChannelContainerManager.FindHeight(this);

            //not ready for rotation yet
            if(controlWidth < 1.0 || controlHeight < 1.0)
                return;

            VideoRotate.CenterX = controlWidth/2;
            VideoRotate.CenterY = controlHeight/2;          
            VideoRotate.Angle = _rotationAngle;
            // A half turn keeps the aspect, so no scaling is needed.
            if(_rotationAngle == 180)
                return;

            Stretch? curStretch = GetStretch();

            if(curStretch == null)
                return;
            
            double scale;
            if (curStretch == Stretch.Fill)
            {
                scale = controlHeight/(1.0*controlWidth);
                VideoScale.ScaleX = 1/scale;
            }
            else
            {
                scale = _videoHeight/(1.0*_videoWidth);
                VideoScale.ScaleX = scale;
            }
            VideoScale.ScaleY = scale;
            VideoScale.CenterX = controlWidth/2;
            VideoScale.CenterY = controlHeight/2;
        }

        /// <summary>
        /// Waits for the first NAL type 7 frame, then falls back only when both 10 seconds have
        /// passed and 100 frames have been fed. Until then it grows the text "Buffering" by one dot
        /// per tick. At 21 characters, after 12 dots, the text starts over.
        /// </summary>
        void DisplayStatusChecktimerTick(object sender, EventArgs e)
        {
            if (_startedDisplaying || _cantDecodeH264)
            {
                State.Text = "";
                _displayStatusChecktimer.Stop();
                return;
            }

            if (!_receivedIFrame)
                return;

            if (Common.IsTimeOver(_firstInitInfoReceivedTick, MaxFrameDisplayTimeoutMs) && _h264StartFrameCount >= MaxMediaElementFrameBuffer)
            {
                State.Text = "";
                _displayStatusChecktimer.Stop();
                if (StreamNotSupported != null)
                    StreamNotSupported(this, new EventArgs());
                DebugInfo.Text = "Could not start H264 \nrequested MJPEG"; 
                return;
            }

            if (State.Text.Length > 20 || State.Text.Length == 0)
            {
                State.Text = "Buffering";
            }
            else
            {
                State.Text += ".";
            }
        }

        /// <summary>
        /// A move of Position away from zero counts as the start of playback. It hides the JPEG
        /// image, records the delay, and raises VideoStarted. Every real change of Position also
        /// takes one timestamp from the source.
        /// </summary>
        private void listener_ValueChanged(object sender, DependencyPropertyValueChangedEventArgs e)
        {
            if (!e.OldValue.Equals(e.NewValue))
            {
                if (e.OldValue.Equals(TimeSpan.FromSeconds(0)))
                {
                    _startedDisplaying = true;
                    _canShowTimestamp = true;
                    ImgJpegDisplayer.Visibility = Visibility.Collapsed;
                    // For example, first SPS at tick 5000 and start at tick 7300 give a delay of
                    // 2300 ms.
                    _delay = Environment.TickCount - _firstInitInfoReceivedTick;
                    _h264VideoSource.SetVideoStarted();
                    if (VideoStarted != null)
                        VideoStarted(this, new EventArgs());
                }
            }
            if (!e.OldValue.Equals(e.NewValue))
            {
                var timeStamp = _h264VideoSource.DequeueTimeStamp();
                // With no queued timestamp, the previous _timeStamp is kept.
                if (timeStamp == null)
                    return;

                _timeStamp = timeStamp.Value;
            }
        }

        /// <summary>
        /// Frames starting FF D8 are taken as JPEG, but only before H264 playback starts; after
        /// that they are dropped. Frames starting 00 go to the H264 path. Frames with any other
        /// first byte are ignored.
        /// </summary>
        public void SetFrame(FrameInfo frame)
        {
            if (frame.Frame[0] == 0xff && frame.Frame[1] == 0xd8 && !_startedDisplaying)
            {
                SetJpegFrame(frame);

               _lastFrame = frame;
               return;
            }

            if (frame.Frame[0] == 0x00 && _h264VideoSource != null)
            {
                SetH264Frame(frame);
            }
        }

        public void SetSoundFrame(SoundFrameInfo frame)
        {
            _audioSource.SetFrame(frame);
        }

        private void SetJpegFrame(FrameInfo frame)
        {
            //Jpeg sync frame is received
            //It's only possible in case when camera can't process H264 or video hasn't started yet
            if (_cantDecodeH264)
                _canShowTimestamp = true;

            ImgJpegDisplayer.Visibility = Visibility.Visible;
            _lastJpeg = new BitmapImage();
            // Each frame is decoded into a new BitmapImage, which then also drives the auto
            // stretch.
            _lastJpeg.SetSource(new MemoryStream(frame.Frame, 0, frame.Frame.Length));
            ImgJpegDisplayer.Source = _lastJpeg;
            _timeStamp = frame.TimeStamp;

            AdjustRatio();
        }

        /// <summary>
        /// Reads the NAL type from byte 4, the byte after a four-byte start code; for example, 0x67
        /// gives type 7. If a type 7 frame fails HandleFrameWithInitInfo, it is dropped. Frames
        /// before the first type 7 frame are dropped too.
        /// </summary>
        private void SetH264Frame(FrameInfo frame)
        {
            AdjustRatio();
            SetRotation();

            if (GetNaLuType(frame.Frame, 4) == 7 && !HandleFrameWithInitInfo(frame))
                return;

            if(!_receivedIFrame)
                return;

            _h264VideoSource.SetFrame(frame);

            if(_h264StartFrameCount < MaxMediaElementFrameBuffer)
                _h264StartFrameCount++;
        }

        /// <summary>
        /// The timeout reference is taken only for the first type 7 frame. A parse exception is
        /// logged and the frame is still accepted; only an oversized resolution returns false.
        /// </summary>
        private bool HandleFrameWithInitInfo(FrameInfo frame)
        {
            if(!_receivedIFrame)
                _firstInitInfoReceivedTick = Environment.TickCount;

            _receivedIFrame = true;

            //Parse resoulutuin
            try
            {
                if (!ParseResolution(frame))
                    return false;
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// The oversize fallback happens only when StreamNotSupported has subscribers; otherwise
        /// the stream plays anyway. The source's resolution is set only once, so later type 7
        /// frames with new sizes only update the fields and the debug text.
        /// </summary>
        private bool ParseResolution(FrameInfo frame)
        {
            var h264SpsHelper = H264SpsHelper.Read(frame.Frame);
            _videoWidth = h264SpsHelper.Width;
            _videoHeight = h264SpsHelper.Height;

            if(_videoWidth * _videoHeight > MaxResolution && StreamNotSupported != null)
            {
                DebugInfo.Text =
                    "H264 resolution:\n" + _videoWidth + "x" + _videoHeight + "\n too big - requesting MJPEG";
                StreamNotSupported(this, new EventArgs());
                _cantDecodeH264 = true;
                return false;
            }

            DebugInfo.Text = "H264 resolution:\n" + _videoWidth + "x" + _videoHeight;
            if (!_h264VideoSource.IsResolutionSet())
                _h264VideoSource.SetResolution(_videoWidth, _videoHeight);
            return true;
        }

        private void AdjustRatio()
        {
            var curStretch = GetStretch();
            if(curStretch == null)
                return;

            ImgJpegDisplayer.Stretch = curStretch.Value;
            VideoDisplay.Stretch = curStretch.Value;
        }

        /// <summary>
        /// Reads the ratio setting on every call. Fill and Uniform are returned directly. Otherwise
        /// the mode is worked out from the last JPEG's size, or failing that from the parsed H264
        /// size. The result is null when the setting is missing or no size is known.
        /// </summary>
        private Stretch? GetStretch()
        {
            _ratio = ApplicationState.RatioValue;

            if (_ratio == null)
                return null;

            // The Fill setting stretches the picture.
            if (_ratio.Ratio == ApplicationState.RatioValues.Fill)
                return Stretch.Fill;

            if (_ratio.Ratio == ApplicationState.RatioValues.Uniform)
                return Stretch.Uniform;

            if (_lastJpeg != null)
            {
                double imageprop = _lastJpeg.PixelWidth / (1.0 * _lastJpeg.PixelHeight);
                return StretchFromImageRatio(imageprop);
            }
            
            if (_receivedIFrame && _videoHeight > 1 && _videoWidth > 1)
            {
                double imageprop = _videoWidth / (1.0 * _videoHeight);
                return StretchFromImageRatio(imageprop);
            }
            return null;
        }

        /// <summary>
        /// Compares the container's aspect with the image's aspect. For example, an 800x450
        /// container (1.778) with a 4:3 image (1.333) gives 1.333, inside the range, so the result
        /// is Fill. A 1600x450 container gives 2.667, so the result is Uniform.
        /// </summary>
        private Stretch StretchFromImageRatio(double imageprop)
        {
            const float metric = 1.6f;
            const float minMetric = 0.74074073f;
            double curprop = LayoutRoot.ActualWidth/LayoutRoot.ActualHeight/imageprop;
            if(curprop < metric && curprop > minMetric)
                return Stretch.Fill;
            return Stretch.Uniform;
        }

        protected int GetNaLuType(byte[] bytes5, int offset)
        {
            // The low five bits of the NAL header byte hold the unit type.
            return bytes5[offset] & 0x1F;
        }

        /// <summary>
        /// Stops the timer, the video and the sound.
        /// </summary>
        public void Dispose()
        {
            if(_displayStatusChecktimer.IsEnabled)
                _displayStatusChecktimer.Stop();

            VideoDisplay.Stop();    
            SoundPlayer.Stop();
        }

        /// <summary>
        /// Returns zero until playback has started.
        /// </summary>
        public TimeSpan GetDelayMs()
        {
            return TimeSpan.FromMilliseconds(_delay);
        }

        public bool CanShowTimestamp
        {
            // True after H264 playback starts, or once a JPEG arrives after H264 was given up.
            get { return _canShowTimestamp; }
        }

        public event EventHandler VideoStarted;
    }
}
