/*
 * Lets the user drag out a rectangle on the LayoutRoot canvas while CanDraw is true. Pressing the
 * left button clears the canvas and places a new orange-stroked rectangle at the press point.
 * Mouse moves resize it toward the cursor, and releasing reports the start and end points through
 * RectangleDrawn and then removes the shape. Leaving the control also removes the shape and clears
 * the drag flag, so a drag that exits the area raises no event.
 */
namespace CameraView.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public partial class DrawnRectangle
    {
        #region Fields

        private System.Windows.Shapes.Rectangle _rec;
        private System.Windows.Point _firstPoint;
        private ScaleTransform _scaleTransform;

        #endregion

        #region Events

        public event RectangleDrawnEventhabdler RectangleDrawn;

        protected virtual void OnRectangleDrawn(RectangleSrawnEventArgs args)
        {
            RectangleDrawnEventhabdler handler = RectangleDrawn;
            if (handler != null)
                handler(this, args);
        }

        #endregion
        #region Properties

        public bool CanDraw { get; set; }

        /// <summary>
        /// Assigning a transform resets it to scale 1 with its center at 0,0, discarding any scale
        /// or center it already had.
        /// </summary>
        public ScaleTransform ScaleTransform
        {
            get { return _scaleTransform; }
            set
            {
                _scaleTransform = value;

                _scaleTransform.ScaleX = 1.0;
                _scaleTransform.ScaleY = 1.0;
                _scaleTransform.CenterX = 0;
                _scaleTransform.CenterY = 0;
            }
        }

        #endregion

        #region Constructors

        public DrawnRectangle()
        {
            InitializeComponent();
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Set on button down and cleared only in DeleteRec; the move and up handlers read it to
        /// tell whether a drag is in progress.
        /// </summary>
        private bool _isMoseLeftButtonDown;
        private void LayoutRoot_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!CanDraw) return;
            _isMoseLeftButtonDown = true;

            _rec = new System.Windows.Shapes.Rectangle()
            {
                Width = 0,
                Height = 0,
                StrokeThickness = 2,
                Stroke = LayoutRoot.Resources["OrangeBrush"] as System.Windows.Media.Brush
            };
            // Clearing first removes any earlier rectangle, so the canvas holds at most one.
            LayoutRoot.Children.Clear();

            // Запоминаем точку где мы начали рисовать
            _firstPoint = e.GetPosition(LayoutRoot);

            Canvas.SetTop(_rec, _firstPoint.Y);
            Canvas.SetLeft(_rec, _firstPoint.X);

            LayoutRoot.Children.Add(_rec);
        }

        private void LayoutRoot_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!CanDraw) return;
            // A press with X or Y below 1, including the default point before any press, is
            // dropped without an event, and its rectangle stays until the next press or mouse
            // leave.
            if (_firstPoint.X < 1 || _firstPoint.Y<1)
                return;

            if (_isMoseLeftButtonDown)
                OnRectangleDrawn(new RectangleSrawnEventArgs { P1 = _firstPoint, P2 = e.GetPosition(LayoutRoot) });
            DeleteRec();
        }

        private void LayoutRoot_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!CanDraw) return;
            if (!_isMoseLeftButtonDown)
                return;
            if (_rec == null)
                return;

            var position = e.GetPosition(LayoutRoot);

            // A cursor left of or above the start gives a negative size, and the else branches
            // move that edge to the cursor and use the absolute value. For example, start
            // (100,100) and cursor (60,130) give Left 60, Width 40, Height 30.
            var width = position.X - _firstPoint.X;
            var height = position.Y - _firstPoint.Y;

            if (width > 0)
            {
                _rec.Width = width;
            }
            else
            {
                Canvas.SetLeft(_rec, position.X);
                _rec.Width = -width;
            }

            if (height > 0)
            {
                _rec.Height = height;
            }
            else
            {
                Canvas.SetTop(_rec, position.Y);
                _rec.Height = -height;
            }
        }

        private void DeleteRec()
        {
            // With no rectangle ever created, nothing happens and the drag flag is left unchanged.
            if (_rec == null)
                return;
            _rec.Visibility = Visibility.Collapsed;
            LayoutRoot.Children.Clear();
            _isMoseLeftButtonDown = false;
        }

        private void LayoutRoot_OnMouseLeave(object sender, MouseEventArgs e)
        {
            DeleteRec();
        }

        #endregion
    }
}
