using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Gardalor.GUI;

namespace Gardalor
{
    /// <summary>
    /// A dialog that shows a frame and lets the user drag a rectangle over it; Value is that rectangle in fractions of the
    /// frame (the whole frame until the user drags one).
    /// </summary>
    public class RegionSelector : DialogWindow
    {
        private readonly Grid _frame;
        private readonly Image _picture = new Image { Stretch = Stretch.Fill };
        private readonly Rectangle _region = new Rectangle { Stroke = Brushes.OrangeRed, StrokeThickness = 2, Visibility = Visibility.Collapsed };
        private Point? _dragStart;

        public RegionSelector() : this(new Grid())
        {
        }

        private RegionSelector(Grid frame) : base(null, null, new Viewbox { Child = frame, Stretch = Stretch.Uniform })
        {
            _frame = frame;
            SizeToContent = SizeToContent.Manual;
            Width = 800;
            Height = 600;

            var canvas = new Canvas { Background = Brushes.Transparent };
            canvas.Children.Add(_region);
            _frame.Children.Add(_picture);
            _frame.Children.Add(canvas);
            canvas.MouseLeftButtonDown += (s, e) => { _dragStart = e.GetPosition(_frame); canvas.CaptureMouse(); Drag(e); };
            canvas.MouseMove += (s, e) => Drag(e);
            canvas.MouseLeftButtonUp += (s, e) => { Drag(e); _dragStart = null; canvas.ReleaseMouseCapture(); };
        }

        /// <summary>The region chosen, in fractions of the frame's width and height.</summary>
        public Rect Value { get; private set; } = new Rect(0, 0, 1, 1);

        /// <summary>The frame to choose a region of; the frame's pixels are the units of the drag.</summary>
        public void SetCurrentFrame(BitmapSource frame)
        {
            _picture.Source = frame;
            _frame.Width = frame.PixelWidth;
            _frame.Height = frame.PixelHeight;
            Value = new Rect(0, 0, 1, 1);
            _region.Visibility = Visibility.Collapsed;
        }

        private void Drag(MouseEventArgs e)
        {
            if (_dragStart == null || _picture.Source == null)
                return;
            var size = new Size(_frame.Width, _frame.Height);
            var region = RegionFractions.FromDrag(_dragStart.Value, e.GetPosition(_frame), size);
            if (region.IsEmpty)
                return;
            Value = region;
            _region.Visibility = Visibility.Visible;
            _region.Width = region.Width * size.Width;
            _region.Height = region.Height * size.Height;
            Canvas.SetLeft(_region, region.Left * size.Width);
            Canvas.SetTop(_region, region.Top * size.Height);
        }
    }

    /// <summary>The region selector's arithmetic, apart from its window.</summary>
    public static class RegionFractions
    {
        /// <summary>
        /// The rectangle between the two points of a drag over a frame of that size, as fractions of it, cut to the frame;
        /// Rect.Empty when it covers no area.
        /// </summary>
        public static Rect FromDrag(Point start, Point end, Size frame)
        {
            double left = Clamp(Math.Min(start.X, end.X) / frame.Width), right = Clamp(Math.Max(start.X, end.X) / frame.Width);
            double top = Clamp(Math.Min(start.Y, end.Y) / frame.Height), bottom = Clamp(Math.Max(start.Y, end.Y) / frame.Height);
            return right > left && bottom > top ? new Rect(left, top, right - left, bottom - top) : Rect.Empty;
        }

        private static double Clamp(double fraction)
        {
            return Math.Max(0, Math.Min(1, fraction));
        }
    }
}
