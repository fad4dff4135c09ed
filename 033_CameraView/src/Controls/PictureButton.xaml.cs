/*
 * A picture button control. Its ImageSource property raises PropertyChanged so markup bindings can
 * refresh the picture. Its mouse handlers recolour the border: white while the pointer is over it,
 * and semi-transparent black again when the pointer leaves or the left button is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;

namespace CameraView.Controls
{
    public partial class PictureButton : INotifyPropertyChanged
    {
        private ImageSource _imageSource;

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                // Raised on every set, even when the new value equals the old one.
                OnPropertyChanged(new PropertyChangedEventArgs("ImageSource"));
            }
        }

        public PictureButton()
        {
            InitializeComponent();
        }

        private void Grid_MouseEnter_1(object sender, MouseEventArgs e)
        {
            LoginButtonBorder.BorderBrush = new SolidColorBrush(Colors.White);
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Alpha 170 of 255 gives black at about two-thirds opacity, the same brush the
            // mouse-down handler restores.
            LoginButtonBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(170, 0, 0, 0));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        private void Grid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LoginButtonBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(170, 0, 0, 0));
        }
    }
}
