using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GUISDK
{
    /// <summary>
    /// Edits a zone over a channel's live video with a brush: the left button paints the cells under the pointer into the
    /// zone, the right button takes them out. It edits the first zone of ZoneList in place.
    /// </summary>
    public class ZoneEditorBrush : UserControl
    {
        /// <summary>Cells around the one under the pointer that a stroke takes along.</summary>
        private const int BrushRadius = 1;

        public static readonly DependencyProperty ZoneListProperty = DependencyProperty.Register(nameof(ZoneList),
            typeof(ObservableCollection<ZoneBase>), typeof(ZoneEditorBrush), new PropertyMetadata(null, (d, e) => ((ZoneEditorBrush)d).DrawZone()));

        private readonly PluginRtVideoViewer _video = new PluginRtVideoViewer();
        private readonly Path _cells = new Path { Fill = new SolidColorBrush(Color.FromArgb(0x60, 0x1E, 0x7F, 0xD6)), IsHitTestVisible = false };
        private readonly Canvas _canvas = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
        private byte? _strokeValue;

        public ZoneEditorBrush()
        {
            Width = 480;
            Height = 360;
            _canvas.Children.Add(_cells);
            var grid = new Grid();
            grid.Children.Add(_video);
            grid.Children.Add(_canvas);
            Content = grid;
            _canvas.SizeChanged += (s, e) => DrawZone();
            _canvas.MouseLeftButtonDown += (s, e) => StartStroke(e, 1);
            _canvas.MouseRightButtonDown += (s, e) => StartStroke(e, 0);
            _canvas.MouseMove += (s, e) => Stroke(e);
            _canvas.MouseLeftButtonUp += (s, e) => EndStroke();
            _canvas.MouseRightButtonUp += (s, e) => EndStroke();
        }

        public ObservableCollection<ZoneBase> ZoneList
        {
            get { return (ObservableCollection<ZoneBase>)GetValue(ZoneListProperty); }
            set { SetValue(ZoneListProperty, value); }
        }

        /// <summary>Shows the channel's video under the zones and edits them; a binding set on ZoneList stays.</summary>
        public void Initialize(Guid channelId, ObservableCollection<ZoneBase> zones)
        {
            SetCurrentValue(ZoneListProperty, zones);
            _video.Play(channelId);
        }

        private ZoneBase Zone => ZoneList?.FirstOrDefault();

        private void StartStroke(MouseButtonEventArgs e, byte value)
        {
            if (Zone == null)
                return;
            _strokeValue = value;
            _canvas.CaptureMouse();
            Stroke(e);
        }

        private void Stroke(MouseEventArgs e)
        {
            if (_strokeValue == null || _canvas.ActualWidth <= 0 || _canvas.ActualHeight <= 0)
                return;
            var p = e.GetPosition(_canvas);
            if (Zone.Paint(p.X / _canvas.ActualWidth, p.Y / _canvas.ActualHeight, BrushRadius, _strokeValue.Value))
                DrawZone();
        }

        private void EndStroke()
        {
            _strokeValue = null;
            _canvas.ReleaseMouseCapture();
        }

        private void DrawZone()
        {
            var zone = Zone;
            var cells = new GeometryGroup();
            if (zone != null)
            {
                double w = _canvas.ActualWidth / zone.MapWidth, h = _canvas.ActualHeight / zone.MapHeight;
                for (int y = 0; y < zone.MapHeight; y++)
                    for (int x = 0; x < zone.MapWidth; x++)
                        if (zone.Map[y, x] == 1)
                            cells.Children.Add(new RectangleGeometry(new Rect(x * w, y * h, w, h)));
            }
            _cells.Data = cells;
        }
    }
}
