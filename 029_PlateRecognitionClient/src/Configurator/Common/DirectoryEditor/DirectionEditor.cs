using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AutoVPRSPlugin.Util;
using GUISDK.Helpers;

// The editor of a channel's direction of entry (missing from the repository, written from its callers in the two
// settings editors): the live frame and the direction chosen among the directions of the plate engines.
namespace PlateRecognition.Client.Configurator.Common.DirectoryEditor
{
    public class DirectionEditorViewModel : BaseViewModel
    {
        private WriteableBitmap _frame;

        /// <param name="isAutoMarshal">The Recar2 engine of AutoMarshal tells only up and down the frame.</param>
        public DirectionEditorViewModel(VodiMotiondir dir, bool isAutoMarshal)
        {
            Directions = isAutoMarshal
                ? new[] { VodiMotiondir.VodiK_NORTH_MDIR, VodiMotiondir.VodiK_SOUTH_MDIR }
                : Enum.GetValues(typeof(VodiMotiondir)).Cast<VodiMotiondir>()
                    .Where(d => d >= VodiMotiondir.VodiK_NORTH_MDIR && d <= VodiMotiondir.VodiK_NORTH_WEST_MDIR).ToArray();
            Dir = Directions.Contains(dir) ? dir : Directions[0];
        }

        public VodiMotiondir[] Directions { get; }

        public VodiMotiondir Dir
        {
            get => NotifyPropertyGet(() => Dir);
            set => NotifyPropertySet(() => Dir, value);
        }

        public ImageSource Frame
        {
            get => NotifyPropertyGet(() => Frame);
            private set => NotifyPropertySet(() => Frame, value);
        }

        public void OnNewFrameCame(int width, int height, int offset, int stride, byte[] pixels, int bpp)
        {
            Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (_frame == null || _frame.PixelWidth != width || _frame.PixelHeight != height)
                    Frame = _frame = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
                _frame.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, offset);
            }));
        }
    }

    /// <summary>The dialog over a DirectionEditorViewModel: the frame and the list of directions; OK closes with true.</summary>
    public class DirectionEditorView : Window
    {
        public DirectionEditorView()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            var frame = new Image { Width = 640, Height = 360, Stretch = Stretch.Fill };
            frame.SetBinding(Image.SourceProperty, new Binding(nameof(DirectionEditorViewModel.Frame)));
            var directions = new ComboBox { Margin = new Thickness(0, 8, 0, 0) };
            directions.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(DirectionEditorViewModel.Directions)));
            directions.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(DirectionEditorViewModel.Dir)));
            var ok = new Button { Content = "OK", Width = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            ok.Click += (s, e) => DialogResult = true;
            var root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(frame);
            root.Children.Add(directions);
            root.Children.Add(ok);
            Content = root;
        }
    }
}
