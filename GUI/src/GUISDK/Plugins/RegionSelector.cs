using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;

namespace GUISDK.Plugins
{
    /// <summary>
    /// A channel's live video (RtVideoViewerControl holds its RtViewer, which the caller may give init params) with a
    /// rectangle over it that the user drags out: RelativeRect is that rectangle in fractions of the picture (the
    /// camera editors' minimum and maximum object sizes). It sits in a dialog or in an editor's view.
    /// </summary>
    public class RegionSelector : UserControl, IDisposable
    {
        private readonly RtViewer _viewer = new RtViewer();
        private readonly Grid _frame = new Grid();
        private readonly Rectangle _region = new Rectangle { Stroke = Brushes.OrangeRed, StrokeThickness = 2, IsHitTestVisible = false };
        private Point? _dragStart;

        public RegionSelector()
        {
            RtVideoViewerControl = new ContentControl { Content = _viewer };
            var canvas = new Canvas { Background = Brushes.Transparent };
            canvas.Children.Add(_region);
            _frame.Children.Add(RtVideoViewerControl);
            _frame.Children.Add(canvas);
            Content = _frame;
            canvas.MouseLeftButtonDown += (s, e) => { _dragStart = e.GetPosition(_frame); canvas.CaptureMouse(); Drag(e); };
            canvas.MouseMove += (s, e) => Drag(e);
            canvas.MouseLeftButtonUp += (s, e) => { Drag(e); _dragStart = null; canvas.ReleaseMouseCapture(); };
            _frame.SizeChanged += (s, e) => ShowRegion();
        }

        /// <summary>Holds the live viewer (an RtViewer).</summary>
        public ContentControl RtVideoViewerControl { get; }

        /// <summary>The rectangle chosen, in fractions of the picture's width and height.</summary>
        public Rect RelativeRect { get; private set; } = Rect.Empty;

        /// <summary>
        /// Shows the channel at that size (width and height swapped for a stream turned by 90 degrees) with the rectangle
        /// given.
        /// </summary>
        public void Initialize(Guid channelId, int width, int height, Rect rect, RotationModes rotationMode = RotationModes.None)
        {
            bool quarterTurn = rotationMode == RotationModes.By90ClockwiseDegree || rotationMode == RotationModes.By90AntiClockwiseDegree;
            Width = quarterTurn ? height : width;
            Height = quarterTurn ? width : height;
            _viewer.GoToChannel(channelId);
            SetRect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void SetRect(double x, double y, double width, double height)
        {
            RelativeRect = width > 0 && height > 0 ? new Rect(x, y, width, height) : Rect.Empty;
            ShowRegion();
        }

        public void Dispose()
        {
            _viewer.Dispose();
        }

        private void Drag(MouseEventArgs e)
        {
            if (_dragStart == null)
                return;
            var region = RegionFractions.FromDrag(_dragStart.Value, e.GetPosition(_frame), new Size(_frame.ActualWidth, _frame.ActualHeight));
            if (region.IsEmpty)
                return;
            RelativeRect = region;
            ShowRegion();
        }

        private void ShowRegion()
        {
            if (RelativeRect.IsEmpty || _frame.ActualWidth <= 0 || _frame.ActualHeight <= 0)
            {
                _region.Visibility = Visibility.Collapsed;
                return;
            }
            _region.Visibility = Visibility.Visible;
            _region.Width = RelativeRect.Width * _frame.ActualWidth;
            _region.Height = RelativeRect.Height * _frame.ActualHeight;
            Canvas.SetLeft(_region, RelativeRect.X * _frame.ActualWidth);
            Canvas.SetTop(_region, RelativeRect.Y * _frame.ActualHeight);
        }
    }
}
