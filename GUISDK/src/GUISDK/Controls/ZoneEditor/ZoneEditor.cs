using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GUISDK.Controls.ZoneEditor
{
    /// <summary>
    /// Paints one zone's grid over a video picture: the left button adds the cells under the brush to the zone, the right
    /// button takes them out; ClearAll and FillAll empty or fill the whole grid. The control spans the picture, so a
    /// point of it is the same fraction of the picture.
    /// </summary>
    public class ZoneEditor : UserControl
    {
        public static readonly DependencyProperty ZoneProperty = DependencyProperty.Register(nameof(Zone), typeof(ZoneBase), typeof(ZoneEditor),
            new PropertyMetadata(null, (d, e) => ((ZoneEditor)d).Redraw()));

        /// <summary>The brush's radius in cells around the one under the pointer (0: one cell).</summary>
        public static readonly DependencyProperty BrushSizeProperty = DependencyProperty.Register(nameof(BrushSize), typeof(double), typeof(ZoneEditor),
            new PropertyMetadata(0.0));

        private static readonly Brush CellBrush = new SolidColorBrush(Color.FromArgb(0x60, 0x00, 0xC0, 0x00));
        private readonly Canvas _cells = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };

        public ZoneEditor()
        {
            Content = _cells;
            SizeChanged += (s, e) => Redraw();
            _cells.MouseDown += (s, e) => { _cells.CaptureMouse(); PaintAt(e); };
            _cells.MouseMove += (s, e) => PaintAt(e);
            _cells.MouseUp += (s, e) => _cells.ReleaseMouseCapture();
        }

        public ZoneBase Zone
        {
            get { return (ZoneBase)GetValue(ZoneProperty); }
            set { SetValue(ZoneProperty, value); }
        }

        public double BrushSize
        {
            get { return (double)GetValue(BrushSizeProperty); }
            set { SetValue(BrushSizeProperty, value); }
        }

        public void ClearAll()
        {
            SetAll(0);
        }

        public void FillAll()
        {
            SetAll(1);
        }

        private void SetAll(byte value)
        {
            var zone = Zone;
            if (zone == null)
                return;
            for (int y = 0; y < zone.MapHeight; y++)
                for (int x = 0; x < zone.MapWidth; x++)
                    zone.Map[y, x] = value;
            Redraw();
        }

        private void PaintAt(MouseEventArgs e)
        {
            var zone = Zone;
            if (zone == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            byte value;
            if (e.LeftButton == MouseButtonState.Pressed)
                value = 1;
            else if (e.RightButton == MouseButtonState.Pressed)
                value = 0;
            else
                return;
            var point = e.GetPosition(_cells);
            if (zone.Paint(point.X / ActualWidth, point.Y / ActualHeight, (int)Math.Round(BrushSize), value))
                Redraw();
        }

        private void Redraw()
        {
            _cells.Children.Clear();
            var zone = Zone;
            if (zone == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            double cellWidth = ActualWidth / zone.MapWidth, cellHeight = ActualHeight / zone.MapHeight;
            for (int y = 0; y < zone.MapHeight; y++)
                for (int x = 0; x < zone.MapWidth; x++)
                {
                    if (zone.Map[y, x] != 1)
                        continue;
                    var cell = new Rectangle { Width = cellWidth, Height = cellHeight, Fill = CellBrush, IsHitTestVisible = false };
                    Canvas.SetLeft(cell, x * cellWidth);
                    Canvas.SetTop(cell, y * cellHeight);
                    _cells.Children.Add(cell);
                }
        }
    }
}
