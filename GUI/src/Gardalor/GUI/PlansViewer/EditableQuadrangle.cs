using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using GUISDK;

namespace Gardalor.GUI
{
    /// <summary>
    /// A quadrangle drawn over a plan (a camera's field of view): while editing is on, its four corners can be dragged;
    /// each change of a corner raises PointsChanged.
    /// </summary>
    public class EditableQuadrangle : Canvas
    {
        private readonly Polygon _polygon = new Polygon { Stroke = Brushes.SteelBlue, StrokeThickness = 1, Fill = new SolidColorBrush(Color.FromArgb(48, 70, 130, 180)) };
        private readonly Thumb[] _thumbs = new Thumb[4];
        private readonly ObservablePoint[] _points = { new ObservablePoint(), new ObservablePoint(), new ObservablePoint(), new ObservablePoint() };
        private bool _isEditingEnabled;

        public EditableQuadrangle()
        {
            Children.Add(_polygon);
            for (var i = 0; i < _thumbs.Length; i++)
            {
                var corner = i;
                var thumb = new Thumb { Width = 10, Height = 10, Visibility = Visibility.Collapsed, Cursor = System.Windows.Input.Cursors.SizeAll };
                thumb.DragDelta += (s, e) => SetCorner(corner, new ObservablePoint(new Point(_points[corner].X + e.HorizontalChange, _points[corner].Y + e.VerticalChange)));
                _thumbs[i] = thumb;
                Children.Add(thumb);
            }
            Redraw();
        }

        /// <summary>Raised when a corner moves (dragged, or set by the caller).</summary>
        public event EventHandler PointsChanged;

        public ObservablePoint TopLeftPoint { get { return _points[0]; } set { SetCorner(0, value); } }

        public ObservablePoint TopRightPoint { get { return _points[1]; } set { SetCorner(1, value); } }

        public ObservablePoint BottomRightPoint { get { return _points[2]; } set { SetCorner(2, value); } }

        public ObservablePoint BottomLeftPoint { get { return _points[3]; } set { SetCorner(3, value); } }

        /// <summary>Whether the corners show their handles and can be dragged.</summary>
        public bool IsEditingEnabled
        {
            get { return _isEditingEnabled; }
            set
            {
                _isEditingEnabled = value;
                foreach (var thumb in _thumbs)
                    thumb.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void SetCorner(int corner, ObservablePoint point)
        {
            _points[corner] = point ?? new ObservablePoint();
            Redraw();
            PointsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Redraw()
        {
            _polygon.Points = new PointCollection(Array.ConvertAll(_points, p => p.GetPoint()));
            for (var i = 0; i < _thumbs.Length; i++)
            {
                SetLeft(_thumbs[i], _points[i].X - _thumbs[i].Width / 2);
                SetTop(_thumbs[i], _points[i].Y - _thumbs[i].Height / 2);
            }
        }
    }
}
