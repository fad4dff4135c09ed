/*
 * Image button that switches between a normal picture and a hover picture. Setting ImageSource
 * loads both bitmaps, taking the hover one from a derived '_a' path, and the mouse handlers on
 * LayoutRoot swap Img between the two. _isMouseOver is shared state, so a later ImageSource
 * assignment shows the picture that matches the current pointer state. ToolTip is a dependency
 * property whose setter also raises PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CameraView.Controls
{
    public partial class TwoPictureButton : UserControl ,INotifyPropertyChanged
    {
        private bool _isMouseOver;
        private ImageSource _aimageSource;
        private ImageSource _imageSource;
        private System.Uri _imageUri;
        public static readonly DependencyProperty ToolTipProperty =
                        DependencyProperty.Register("ToolTip", typeof(string), typeof(TwoPictureButton),
                        new PropertyMetadata("", OnToolTipChanged));

        public TwoPictureButton()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        private static void OnToolTipChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var button = (TwoPictureButton)sender;
            var toolTip = (string)args.NewValue;
        }

        public System.Uri ImageSource
        {
            get { return _imageUri; }
            set
            {
                _imageUri = value;
                _imageSource = new BitmapImage(_imageUri);
                var imagePath = _imageUri.ToString();
                // Builds the hover path by inserting '_a' before a three-character extension, so
                // 'Images/grid.png' becomes 'Images/grid_a.png'. The result is always created as a
                // relative URI, and a path string shorter than four characters makes Substring
                // throw.
                var pa = new System.Uri(imagePath.Substring(0, imagePath.Length - 4) + "_a." + imagePath.Substring(imagePath.Length - 3, 3), System.UriKind.Relative);
                _aimageSource = new BitmapImage(pa);
                OnPropertyChanged("ImageSource");
                // Picks the bitmap for the current pointer state, so replacing the image while the
                // pointer is over the control keeps showing the hover version.
                if (_isMouseOver)
                {
                    Img.Source = _aimageSource;
                }
                else
                {
                    Img.Source = _imageSource;
                }
            }
        }
        public string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
                OnPropertyChanged("ToolTip");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        private void LayoutRoot_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _isMouseOver = true;
            Img.Source = _aimageSource;
        }

        private void LayoutRoot_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _isMouseOver = false;
            Img.Source = _imageSource;
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // On load, the normal picture is shown and the hover flag is cleared, whatever state
            // the mouse handlers or ImageSource left behind.
            Img.Source = _imageSource;            
            _isMouseOver = false;
        }

        /// <summary>
        /// On press, the normal picture is shown while the hover flag stays set, so a later
        /// ImageSource assignment would show the hover picture.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isMouseOver = true;
            Img.Source = _imageSource;
        }

    }
}
