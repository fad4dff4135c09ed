/*
 * Dialog that shows video from one channel and two template-image markers for a minimum and a
 * maximum width. Both widths are stored as fractions of the frame width. MinimalWidthValue and
 * MaximalWidthValue expose them in pixels, converting against the current reference width. Frames
 * arrive through OnNewFrameCame and are copied into a WriteableBitmap unless the play/pause
 * command has paused them. The window's DialogResult is true only when the submit button closed
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Gardalor.GUI;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using PlateRecognition.Client.Configurator.CalvaraSettingsEditor;
using System.Runtime.CompilerServices;

namespace PlateRecognition.Client.Configurator.Common
{
    public partial class SizesSetterWindow: INotifyPropertyChanged
    {
        private readonly Guid _channelId;
        private const int MinWidthPix = 20;
        private WriteableBitmap _wBmp;
        private bool _paused;
        /// <summary>
        /// Fractions, not pixels: 0.1 with a 400-pixel-wide frame is shown as 40.
        /// </summary>
        private double _minimalSize;
        private double _maximalSize;
        private double _actualWidth;
        /// <summary>
        /// Only the submit button sets this; WindowClosing copies it into DialogResult, so any
        /// other way of closing gives false.
        /// </summary>
        private bool _enableClose;
        private readonly ICommand _playPauseCommand;

        /// <summary>
        /// These hide the Window's own MinWidth and MaxWidth and return the stored fractions, not
        /// pixel sizes.
        /// </summary>
        public new double MinWidth => _minimalSize;
        public new double MaxWidth => _maximalSize;
        public ICommand PlayPauseCommand => _playPauseCommand;

        public SizesSetterWindow(AutoTemplate tmpl, double minSize, double maxSize, Guid channelId)
        {
            _channelId = channelId;
            InitializeComponent();

            _playPauseCommand = new RelayCommand(PlayPauseStatusChange, o => true);

            if (tmpl != null)
            {
                MinWidthControl.ImageSource = tmpl.TemplateImage;
                MaxWidthControl.ImageSource = tmpl.TemplateImage;
            }

            // Read before the setters below, which divide by this reference width.
            _actualWidth = FrameRender3.Width;

            // minSize and maxSize are fractions. For example, 0.1 times a width of 400 gives 40,
            // and the setter divides it back to 0.1 while the canvas has no laid-out width yet.
            MinimalWidthValue = minSize * _actualWidth;
            MaximalWidthValue = maxSize * _actualWidth;

            MinWidthControl.LeftPoint.X = 100;
            MinWidthControl.LeftPoint.Y = 100;
            MaxWidthControl.LeftPoint.X = 100;
            MaxWidthControl.LeftPoint.Y = 200;

            try
            {
                // Playback starts 20 seconds before now. Any failure is swallowed so the window
                // still opens, and the no-connection text is collapsed only once a first frame
                // arrives.
                ArchiveVideoViewer.SwitchToChannel(_channelId, System.DateTime.Now.AddSeconds(-20));
            }
            catch (Exception)
            {
            }

            // Set last, so bindings first read widths that are already initialized.
            DataContext = this;
        }

        public double MinimalWidthValue
        {
            get 
            {
                return _minimalSize * _actualWidth;
            }
            set
            {
                // Once the canvas has been laid out, its actual width becomes the reference, so
                // pixel values convert against the size on screen.
                if (Canvas.ActualWidth > 0 && _actualWidth != Canvas.Width)
                {
                    _actualWidth = Canvas.ActualWidth;
                }

                var newMinimal = value / _actualWidth;

                // Assigning a pixel value that maps to the same fraction raises no notification.
                if (newMinimal != _minimalSize)
                {
                    _minimalSize = newMinimal;
                    OnPropertyChanged();
                }
            }
        }
        
        public double MaximalWidthValue
        {
            get
            {
                return _maximalSize * _actualWidth;
            }
            set
            {
                if (Canvas.ActualWidth > 0 && _actualWidth != Canvas.Width)
                {
                    _actualWidth = Canvas.ActualWidth;
                }

                var newMaximal = value / _actualWidth;

                if (newMaximal != _maximalSize)
                {
                    _maximalSize = newMaximal;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// The bitmap is always Bgr24, so pixels must hold 3 bytes per pixel in rows of the given
        /// stride, starting at offset; bpp is not read.
        /// </summary>
        public void OnNewFrameCame(int width, int height, int offset, int stride, byte[] pixels, int bpp)
        {
            if (_paused)
            {
                return;
            }

            // The bitmap is rebuilt on the first frame and whenever the frame size changes; the
            // size is compared with a small tolerance.
            if ((_wBmp == null) ||
                Math.Abs(_wBmp.Width - width) > 0.001 ||
                Math.Abs(_wBmp.Height - height) > 0.001)
            {
                _wBmp = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
                FrameRender3.Source = _wBmp;
                TextBlockNoConnection.Visibility = Visibility.Collapsed;
            }

            _wBmp.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, offset);
        }

        private void BtSubmitClick(object sender, RoutedEventArgs e)
        {
            // Set before Close so that WindowClosing reports success.
            _enableClose = true;
            SaveChanges();
            Close();
        }

        private void SaveChanges()
        {
            var children = new System.Collections.Generic.List<Border>();

            for (var i = 0; i < Canvas.Children.Count; i++)
            {
                if (Canvas.Children[i] is Border)
                {
                    children.Add((Border)Canvas.Children[i]);
                }
            }
            
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every way of closing, including the title-bar button.
            DialogResult = _enableClose;
        }

        private void PlayPauseStatusChange(object sender)
        {
            // The command parameter must be a boxed bool: true drops incoming frames and false
            // resumes. Null or any other type throws here.
            var status = (bool)sender;
            _paused = status;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
