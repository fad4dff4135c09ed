/*
 * Draws a human silhouette on a panel whose height marks an object size, and lets the user move it
 * or stretch its top or bottom edge. A left press on the shape picks a drag mode from where in the
 * figure it lands and starts a WPF drag-drop that carries the shape itself. The host then feeds
 * pointer positions to ChangeCoords and calls StopDragging to commit. X is the horizontal centre
 * and Y the top of the figure. ChangeCoords clamps both to the allowed rectangle, and the geometry
 * is built from X, Y and H when WPF reads it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GUISDK.Helpers;

namespace Configurator.TabCameras.TabAnalyze.Perspective
{
    internal class ObjectHeightLine : Shape
    {
        /// <summary>
        /// Each instance loads the named silhouette once from the resource file next to the
        /// executable.
        /// </summary>
        readonly StreamGeometry _humanVectorImage = BitmapImageUtils.GetStreamGeomFromFile(System.IO.Path.Combine(ConfiguratorVersions.GetCurrentExeDir(), @"Resources\vectorpicts.dat"), "FilledHuman");
        private DragMode _selectState = DragMode.None;

        public const double BorderLineWidth = 1;
        private const double MainLineWidth = 4;
        /// <summary>
        /// This is the smallest height either resize mode allows, in panel units.
        /// </summary>
        private const double MinH = 8;
        /// <summary>
        /// X and the figure's vertical extent are kept inside this rectangle.
        /// </summary>
        private Rect _enabledArea;

        private double _x;
        private double _y;
        private double _h;
        /// <summary>
        /// The _old fields hold the state committed at the last StopDragging. Move offsets from
        /// them, and GetSelectState measures against _oldH.
        /// </summary>
        private double _oldX;
        private double _oldY;
        private double _oldH;
        private Point _startDragPosition;

        public double X => _x;
        public double Y => _y;
        public double H => _h;

        public ObjectHeightLine(Point startPoint, double h, Rect enabledArea)
        {
            MouseLeftButtonDown += Select;
            SetParam(startPoint, h, enabledArea);
        }

        public void SetParam(Point startPoint, double h, Rect enabledArea)
        {
            _oldX = _x = startPoint.X;
            _oldY = _y = startPoint.Y;
            _oldH = _h = h;
            _enabledArea = enabledArea;
        }

        private void Select(object sender, MouseButtonEventArgs e)
        {
            var parentPanel = Parent as Panel;
            if (parentPanel == null)
                return;
            _startDragPosition = e.GetPosition(parentPanel);
            _selectState = GetSelectState(_startDragPosition);
            // Move uses the Move effect and both resize modes use Link, so a drop target can tell
            // the two kinds apart.
            var effect = _selectState == DragMode.Move ? DragDropEffects.Move : DragDropEffects.Link;
            DragDrop.DoDragDrop(this, this, effect);
        }

        private DragMode GetSelectState(Point selectAbsPos)
        {
            // The press position is taken relative to the figure. With Y=100 and a committed H of
            // 200, a press at y=130 gives 0.15 and ResizeTop, y=260 gives 0.8 and ResizeBottom,
            // and y=200 gives Move. A press above the top counts as ResizeTop.
            var relativeY = (selectAbsPos.Y - _y) / _oldH;
            if (relativeY < 0.25)
                return DragMode.ResizeTop;
            if (relativeY > 0.75)
                return DragMode.ResizeBottom;
            return DragMode.Move;
        }

        public void StopDragging()
        {
            _oldX = _x;
            _oldY = _y;
            _oldH = _h;
            _selectState = DragMode.None;
        }

        public void ChangeCoords(Point newPosition)
        {
            switch (_selectState)
            {
                case DragMode.Move:
                    // The pointer offset from the drag start is added to the committed origin, so
                    // repeated calls do not accumulate. From origin (50,100) with the drag
                    // starting at (60,120), a pointer at (70,125) gives (60,105).
                    var deltaX = newPosition.X - _startDragPosition.X;
                    var deltaY = newPosition.Y - _startDragPosition.Y;
                    _x = _oldX + deltaX;
                    _y = _oldY + deltaY;
                    break;
                case DragMode.ResizeBottom:
                    // The top stays fixed while the bottom edge follows the pointer.
                    _h = Math.Max(newPosition.Y - _y, MinH);
                    break;
                case DragMode.ResizeTop:
                    // The height is computed from the current bottom (Y+H) before Y moves. With
                    // Y=100 and H=200, a pointer at 150 gives H=150 and Y=150. Once H is held at
                    // MinH, Y still follows the pointer.
                    _h = Math.Max(_y + _h - newPosition.Y, MinH);
                    _y = newPosition.Y;
                    break;
                case DragMode.None:
                    break;
            }
            CheckEnableRectangle();
        }

        private void CheckEnableRectangle()
        {
            // Y is capped at Bottom minus H, so the whole figure stays inside. With Bottom=400 and
            // H=150, Y can be at most 250.
            if (_x < _enabledArea.Left)
                _x = _enabledArea.Left;
            if (_x > _enabledArea.Right)
                _x = _enabledArea.Right;
            if (_y < _enabledArea.Top)
                _y = _enabledArea.Top;
            if (_y > _enabledArea.Bottom - _h)
                _y = _enabledArea.Bottom - _h;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var fillGeom = _humanVectorImage;
                var imageHeight = fillGeom.Bounds.Height;
                // The scale makes the silhouette's bounding height equal H.
                var scale = _h / imageHeight;
                var fillScaleT = new ScaleTransform(scale, scale );

                // Combining the geometry with itself as a union applies the transform and yields
                // new bounds to measure.
                var composedGeom = Geometry.Combine(fillGeom, fillGeom, GeometryCombineMode.Union, fillScaleT);

                var geomLeft = composedGeom.Bounds.Left;
                var geomTop = composedGeom.Bounds.Top;
                var geomWidth = composedGeom.Bounds.Width;

                // This shift puts the figure's horizontal centre on X and its top on Y.
                var fillTrT = new TranslateTransform(_x - geomLeft - geomWidth / 2, _y - geomTop);

                var finGeom = Geometry.Combine(composedGeom, composedGeom, GeometryCombineMode.Union, fillTrT);
                finGeom.Freeze();

                return finGeom;
            }
        }
    }
}
