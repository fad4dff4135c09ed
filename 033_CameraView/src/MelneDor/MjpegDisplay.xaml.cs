/*
 * Shows a motion-JPEG stream by decoding each frame's bytes into one reused BitmapImage, and plays
 * audio through a stream source attached to the sound player at construction. SetFrame stores the
 * latest timestamp and raw bytes (returned by TakeScreenshot), refreshes a debug resolution label
 * at most once per second, and picks the image stretch from the ratio setting read when the
 * control loads. Zoom multiplies the current scale, so repeated calls compound until ResetZoom.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SolveTro;
using CameraView;
using CameraView.MelneDor;
using CameraView.Localization;
using System.Windows.Media.Imaging;
using System.IO;
using SolveTro.Sound;
using System.Globalization;

namespace CameraView.MelneDor
{
    public partial class MjpegDisplay : UserControl, IFrameDisplayer, IDisposable
    {
        /// <summary>
        /// Stays null until UserControl_Loaded, and while it is null SetFrame leaves the stretch
        /// unchanged.
        /// </summary>
        ApplicationState.RatioSettings _ratio = null;

        public MjpegDisplay()
        {
            InitializeComponent();

            // Image keeps pointing at img1 and SetFrame only replaces img1's source.
            Image.Source = img1;

            if (ApplicationState.ShowDebugInfo)
            {
                ResGrid.Visibility = System.Windows.Visibility.Visible;
            }

            // The source is attached before any Play call.
            _audioSource.BufferLength = 500;
            SoundPlayer.SetSource(_audioSource);
        }

        public DateTime GetCurTimeStamp()
        {
            return _lastVideoTimeStamp;
        }



        public event EventHandler StreamNotSupported;


        public void SetRotationAngle(int angle)
        {

        }

        public void Zoom(Point center, double scaleX, double scaleY)
        {
            ZoomScale.CenterX = center.X;
            ZoomScale.CenterY = center.Y;
            // Scale multiplies rather than replaces: two calls with 2 give a scale of 4.
            ZoomScale.ScaleX *= scaleX;
            ZoomScale.ScaleY *= scaleY;
            
           
        }

        public ScaleTransform GetScaleTransform()
        {
            return ZoomScale;
        }
        

        public void ResetZoom()
        {
            ZoomScale.ScaleX = ZoomScale.ScaleY = 1;
            ZoomScale.CenterX = ZoomScale.CenterY = 0;
        }



        

        BitmapImage img1 = new BitmapImage();
        private readonly CallevelGorizontAudioMediaStreamSource _audioSource = new CallevelGorizontAudioMediaStreamSource();

        /// <summary>
        /// TickCount of the last debug label refresh, used to limit refreshes to one per 1000 ms.
        /// </summary>
        int _lastResolutionUpdateMs = 0;

        /// <summary>
        /// Set true by the first SetFrame and never reset afterwards.
        /// </summary>
        private volatile bool _canShowTimestamp = false;

        public void SetFrame(FrameInfo frame)
        {
            try
            {
                _canShowTimestamp = true;
                _lastVideoTimeStamp = frame.TimeStamp;
                byte[] frameData = frame.Frame;
                _lastFrame = frame.Frame;
                

                img1.SetSource(new MemoryStream(frameData, 0, frameData.Length));
                if (ApplicationState.ShowDebugInfo && Environment.TickCount - _lastResolutionUpdateMs > 1000)
                {
                    Resolution.Text = "MJPEG" + "\n"+
                            Localization.Localization.PictureResolutionString + " \n" +
                        img1.PixelWidth.ToString(CultureInfo.InvariantCulture) + "x" + img1.PixelHeight.ToString(CultureInfo.InvariantCulture)
                        + "\n" + Localization.Localization.ContainerSizeString + "\n" +
                        ActualWidth + "x" + ActualHeight;

                    _lastResolutionUpdateMs = Environment.TickCount;
                }

                if (_ratio == null)
                {
                    return;
                }

                if (_ratio.Ratio == ApplicationState.RatioValues.Fill)
                {
                    Image.Stretch = System.Windows.Media.Stretch.Fill;
                }
                else if (_ratio.Ratio == ApplicationState.RatioValues.Uniform)
                {
                    Image.Stretch = System.Windows.Media.Stretch.Uniform;
                }
                else
                {
                    SetAutoRatio();
                }

                
            }
            catch(Exception ex)
            {
                SolveTro.SLogger.LogException(ex);
            }


        }



        /// <summary>
        /// fillArea is the container's aspect ratio divided by the image's, and values strictly
        /// between 0.7407407 and 1.6 use Fill. Example: a 640x480 image in 800x450 gives 1.333, so
        /// Fill; in 1600x450 it gives 2.667, so Uniform. A zero-height container yields infinity or
        /// NaN, which fails the range test and selects Uniform.
        /// </summary>
        void SetAutoRatio()
        {
            var ratio = ((double)img1.PixelWidth / img1.PixelHeight);
            var holderRatio = Imggrid.ActualWidth / Imggrid.ActualHeight;

            double fillArea = ((double)holderRatio) / ratio;

            if (fillArea < 1.6f && fillArea > 0.7407407407407f)
            {
                Image.Stretch = System.Windows.Media.Stretch.Fill;
            }
            else
            {
                Image.Stretch = System.Windows.Media.Stretch.Uniform;
            }
        }



        /// <summary>
        /// Queues audio on the stream source and records its timestamp, which nothing here reads
        /// back.
        /// </summary>
        public void SetSoundFrame(SoundFrameInfo frame)
        {
            _audioSource.SetFrame(frame);
            _lastAudioTimeStamp = frame.TimeStamp;
        }

        /// <summary>
        /// Only starts or stops playback, and the stream source attached in the constructor stays
        /// in place.
        /// </summary>
        public void SwitchSound(bool soundOn)
        {
            if (soundOn)
                SoundPlayer.Play();
            else
                SoundPlayer.Stop();
        }

        public void SetVolume(double volume)
        {
            SoundPlayer.Volume = volume;
        }

        DateTime _lastVideoTimeStamp = new DateTime();
        DateTime _lastAudioTimeStamp = new DateTime();


        /// <summary>
        /// Reads the ratio setting once, so later changes to it take effect only on the next load.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _ratio = ApplicationState.RatioValue;
        }

        /// <summary>
        /// Disposal only stops playback.
        /// </summary>
        public void Dispose()
        {
            SoundPlayer.Stop();
            
        }

        /// <summary>
        /// Always reports zero delay.
        /// </summary>
        public TimeSpan GetDelayMs()
        {
            return TimeSpan.FromMilliseconds(0);
        }

        public bool CanShowTimestamp
        {
            get { return _canShowTimestamp; }
        }

        /// <summary>
        /// Returns the array stored from the last frame's Frame property, or null before any frame
        /// arrives.
        /// </summary>
        public byte[] TakeScreenshot()
        {
            return _lastFrame;
        }

        byte[] _lastFrame;

        public event EventHandler VideoStarted;
    }

}
