/*
 * Shows a camera picture made of JPEG frames and plays its sound. Each frame is decoded into one
 * BitmapImage that the Image shows, and its raw bytes and timestamp are kept for screenshots and
 * time queries. The stretch mode follows the ratio setting captured when the control loads; before
 * that, frames keep the current stretch. Rotation is ignored and the reported delay is always
 * zero.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CameraView.MelneDor;
using CameraView.Localization;
using SolveTro;
using SolveTro.Sound;

namespace CameraView.MelneDor
{    
    public partial class MjpegDisplay : UserControl, IFrameDisplayer, IDisposable
    {
        /// <summary>
        /// Its buffer is shorter than the H264 view's, and BufferingTime is set to zero below.
        /// </summary>
        private readonly MelneDorAudioMediaStreamSource _audioSource = new MelneDorAudioMediaStreamSource();
        private ApplicationState.RatioSettings _ratio;
        /// <summary>
        /// A single bitmap, set as the Image source once, so each SetSource call updates what is
        /// shown.
        /// </summary>
        private BitmapImage img1 = new BitmapImage();
        /// <summary>
        /// Tick of the last debug resolution update, used to limit updates to once per second.
        /// </summary>
        private int _lastResolutionUpdateMs = 0;
        private volatile bool _canShowTimestamp = false;
        private DateTime _lastVideoTimeStamp;
        private DateTime _lastAudioTimeStamp;
        private byte[] _lastFrame;

        public MjpegDisplay()
        {
            InitializeComponent();
            Image.Source = img1;
            if(ApplicationState.ShowDebugInfo)
                ResGrid.Visibility = Visibility.Visible;
            
            _audioSource.BufferLength = 500;
            SoundPlayer.SetSource(_audioSource);
            SoundPlayer.BufferingTime = new TimeSpan(0);   
        }

        public DateTime GetCurTimeStamp()
        {
            return _lastVideoTimeStamp;
        }

        public event EventHandler StreamNotSupported;

        public void SetRotationAngle(int angle)
        {
            //not implemented
        }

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

        public void SetFrame(FrameInfo frame)
        {
            try
            {
                _canShowTimestamp = true;
                _lastVideoTimeStamp = frame.TimeStamp;

                var bgrData = frame.Frame;
                // Kept as-is so TakeScreenshot can return the JPEG bytes without rendering.
                _lastFrame = frame.Frame;

                img1.SetSource(new MemoryStream(bgrData, 0, bgrData.Length));
                if (ApplicationState.ShowDebugInfo && Environment.TickCount - _lastResolutionUpdateMs > 1000)
                {
                    Resolution.Text = "MJPEG" + "\n" + Localization.Localization.PictureResolutionString + " \n" + img1.PixelWidth.ToString(CultureInfo.InvariantCulture) + "x" +
                        img1.PixelHeight.ToString(CultureInfo.InvariantCulture) + "\n" + Localization.Localization.ContainerSizeString + "\n" + ActualWidth + "x" + ActualHeight;
                    _lastResolutionUpdateMs = Environment.TickCount;
                }

                // _ratio is null until UserControl_Loaded has run.
                if(_ratio == null)
                    return;

                // Here Original maps to Fill, and any setting other than Original or Uniform uses
                // the auto comparison.
                if (_ratio.Ratio == ApplicationState.RatioValues.Original)
                {
                    Image.Stretch = Stretch.Fill;
                }
                else if (_ratio.Ratio == ApplicationState.RatioValues.Uniform)
                {
                     Image.Stretch = Stretch.Uniform;
                }
                else
                {
                    SetAutoRatio();
                }
            }
            catch (Exception ex)
            {
                // Decode errors are logged and swallowed; by then the timestamp and _lastFrame
                // have already been updated.
                SLogger.LogException(ex);
            }
        }

        public void SetSoundFrame(SoundFrameInfo frame)
        {
            _audioSource.SetFrame(frame);
            // Stored but not read here.
            _lastAudioTimeStamp = frame.TimeStamp;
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

        public byte[] TakeScreenshot()
        {
            // Returns the last received frame as JPEG bytes, or null before any frame.
            return _lastFrame;
        }

        /// <summary>
        /// Uses the same range as H264Displayer. For example, a 4:3 image in an 800x450 grid gives
        /// 1.333, so the result is Fill.
        /// </summary>
        private void SetAutoRatio()
        {
            const float metric = 1.6f;
            const float minMetric = 0.74074073f;
            double imageprop = img1.PixelWidth/(1.0*img1.PixelHeight);
            double curprop = Imggrid.ActualWidth/Imggrid.ActualHeight/imageprop;
            if(curprop < metric && curprop > minMetric)
                Image.Stretch = Stretch.Fill;
            else
                Image.Stretch = Stretch.Uniform;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The ratio is captured once here, so later changes to the setting are not picked up.
            _ratio = ApplicationState.RatioValue;
        }

        public void Dispose()
        {
            SoundPlayer.Stop();
        }

        public TimeSpan GetDelayMs()
        {
            // No buffering delay is tracked, so this always reports zero.
            return TimeSpan.FromSeconds(0);
        }

        public bool CanShowTimestamp
        {
            get { return _canShowTimestamp; }
        }

        public event EventHandler VideoStarted;
    }
}
