using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HardHatDetection.Client
{
    /// <summary>
    /// The overlay's warning line over the video (module missing, engine not ready); hidden while empty.
    /// </summary>
    public class HardHatUserControl : UserControl
    {
        private readonly TextBlock _warning = new TextBlock
        {
            Foreground = Brushes.OrangeRed,
            FontSize = 16,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(8)
        };

        public HardHatUserControl()
        {
            IsHitTestVisible = false;
            Content = _warning;
            _warning.Visibility = Visibility.Collapsed;
        }

        public string WarningText
        {
            get { return _warning.Text; }
            set
            {
                _warning.Text = value;
                _warning.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
