using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

// The windows of the analyst settings editors that show the channel's live frames and let the user mark
// rectangles on them (missing from the repository, written from their callers in the two settings editors).
namespace PlateRecognition.Client.Configurator.Common
{
    /// <summary>
    /// A dialog with the channel's frames (given through OnNewFrameCame) under a canvas on which rectangles are
    /// drawn by dragging; they are kept in fractions of the frame. OK closes with true.
    /// </summary>
    public abstract class FrameRectanglesWindow : Window
    {
        private readonly Image _frame = new Image { Stretch = Stretch.Fill };
        private readonly Canvas _canvas = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
        private readonly TextBlock _help = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap };
        private readonly Button _ok = new Button { Content = "OK", Width = 80, IsDefault = true };
        private readonly TextBlock _status = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private WriteableBitmap _bitmap;
        private Point? _dragStart;
        private Rectangle _dragged;

        protected FrameRectanglesWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            var picture = new Grid { Width = 800, Height = 450 };
            picture.Children.Add(_frame);
            picture.Children.Add(_canvas);
            _ok.Click += (s, e) => DialogResult = true;
            var cancel = new Button { Content = "Cancel", Width = 80, IsCancel = true, Margin = new Thickness(8, 0, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(_status);
            buttons.Children.Add(_ok);
            buttons.Children.Add(cancel);
            var root = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(_help, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(_help);
            root.Children.Add(buttons);
            root.Children.Add(picture);
            Content = root;
            _canvas.MouseLeftButtonDown += OnMouseDown;
            _canvas.MouseMove += OnMouseMove;
            _canvas.MouseLeftButtonUp += OnMouseUp;
            Loaded += (s, e) => Redraw();
        }

        public string HelpText
        {
            get => _help.Text;
            set => _help.Text = value;
        }

        /// <summary>The caption of the button that accepts the dialog.</summary>
        public string CloseDialogName
        {
            get => _ok.Content as string;
            set => _ok.Content = value;
        }

        protected string Status
        {
            get => _status.Text;
            set => _status.Text = value;
        }

        /// <summary>Draws a frame (24-bit BGR rows of the stride) in the window's thread.</summary>
        public void OnNewFrameCame(int width, int height, int offset, int stride, byte[] pixels, int bpp)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (_bitmap == null || _bitmap.PixelWidth != width || _bitmap.PixelHeight != height)
                {
                    _bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
                    _frame.Source = _bitmap;
                }
                _bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, offset);
            }));
        }

        /// <summary>The rectangles, in fractions of the frame.</summary>
        protected abstract IEnumerable<Rect> Rectangles { get; }

        /// <summary>A rectangle drawn by the user, in fractions of the frame.</summary>
        protected abstract void OnRectangleDrawn(Rect rect);

        protected void Redraw()
        {
            _canvas.Children.Clear();
            double w = _canvas.ActualWidth > 0 ? _canvas.ActualWidth : 800, h = _canvas.ActualHeight > 0 ? _canvas.ActualHeight : 450;
            foreach (var rect in Rectangles)
            {
                var shape = new Rectangle { Stroke = Brushes.Lime, StrokeThickness = 2, Width = rect.Width * w, Height = rect.Height * h };
                Canvas.SetLeft(shape, rect.X * w);
                Canvas.SetTop(shape, rect.Y * h);
                _canvas.Children.Add(shape);
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(_canvas);
            _dragged = new Rectangle { Stroke = Brushes.Yellow, StrokeThickness = 2 };
            _canvas.Children.Add(_dragged);
            _canvas.CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStart == null)
                return;
            var rect = new Rect(_dragStart.Value, e.GetPosition(_canvas));
            Canvas.SetLeft(_dragged, rect.X);
            Canvas.SetTop(_dragged, rect.Y);
            _dragged.Width = rect.Width;
            _dragged.Height = rect.Height;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragStart == null)
                return;
            _canvas.ReleaseMouseCapture();
            var rect = new Rect(_dragStart.Value, e.GetPosition(_canvas));
            _dragStart = null;
            double w = _canvas.ActualWidth, h = _canvas.ActualHeight;
            if (rect.Width > 2 && rect.Height > 2 && w > 0 && h > 0)
                OnRectangleDrawn(new Rect(rect.X / w, rect.Y / h, rect.Width / w, rect.Height / h));
            Redraw();
        }
    }

    /// <summary>Sets one rectangle (a plate size, the recognition area): the last one drawn; its size is shown under the frame.</summary>
    public class SizeSetterWindow : FrameRectanglesWindow
    {
        private Rect _value;

        public Rect Value
        {
            get => _value;
            set
            {
                _value = value;
                Redraw();
                Status = IsNeedShowRectValues ? $"{_value.Width:0.00} x {_value.Height:0.00}" : string.Empty;
            }
        }

        public bool IsNeedShowRectValues { get; set; } = true;

        protected override IEnumerable<Rect> Rectangles => new[] { _value };

        protected override void OnRectangleDrawn(Rect rect) => Value = rect;
    }

    /// <summary>Sets the zones of the frame where plates are searched: each drawn rectangle is a zone; the right button clears them.</summary>
    public class PaZoneEditorWindow : FrameRectanglesWindow
    {
        private List<Rect> _zones = new List<Rect>();

        public PaZoneEditorWindow()
        {
            MouseRightButtonUp += (s, e) =>
            {
                _zones.Clear();
                Redraw();
            };
        }

        public List<Rect> ValueZones
        {
            get => _zones.ToList();
            set
            {
                _zones = value?.ToList() ?? new List<Rect>();
                Redraw();
            }
        }

        protected override IEnumerable<Rect> Rectangles => _zones;

        protected override void OnRectangleDrawn(Rect rect) => _zones.Add(rect);
    }
}
