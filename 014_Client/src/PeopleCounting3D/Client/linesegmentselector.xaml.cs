/*
 * Lets the user place a two-point line segment on a canvas by dragging its end handles, and draws
 * arrow, guide and hint lines and two end labels from it. Point1 and Point2 hold positions as
 * fractions of the canvas size. Every redraw multiplies them by the current ActualWidth and
 * ActualHeight, and a drag divides the pointer position back down. Redraws run in a fixed order:
 * segment endpoints, then arrow lines computed from them, then labels placed from the offset line,
 * then handles. A drag starts when the pointer enters a handle and ends on mouse-up.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using GUISDK;
using PeopleCounting3D.Common;
using Point = System.Windows.Point;

namespace PeopleCounting3D.Client
{
    internal sealed partial class LineSegmentSelector : UserControl
    {
        private const double ArrowToInsideAngle = 0.39269908169872414;

        /// <summary>
        /// Handle being dragged; null means no drag is in progress.
        /// </summary>
        private Ellipse DraggedAnchor;

        public LineSegmentSelector()
        {
            InitializeComponent();
            Point1 = new ObservablePoint();
            Point2 = new ObservablePoint();
        }

        public ObservablePoint Point1 { get; }
        public ObservablePoint Point2 { get; }

        /// <summary>
        /// Expects fractions of the canvas size; for example, (0.5, 0.5) puts the point at the
        /// canvas centre.
        /// </summary>
        public void SetPoints(Point p1, Point p2)
        {
            Point1.X = p1.X;
            Point1.Y = p1.Y;
            Point2.X = p2.X;
            Point2.Y = p2.Y;
            PlotPoints();
        }

        public void SwapPoints()
        {
            // Both points are read before either is written; otherwise Point1's old value would be
            // lost before it reached Point2.
            Point bp1 = Point1.GetPoint();
            Point bp2 = Point2.GetPoint();

            Point1.X = bp2.X;
            Point1.Y = bp2.Y;
            Point2.X = bp1.X;
            Point2.Y = bp1.Y;

            PlotPoints();
        }

        private void PlotPoints()
        {
            // Runs first so the handles below are centred on freshly computed line endpoints.
            CalculatePoints();
            // The Anchor Points are set to the line points
            Canvas.SetTop(startHandle, segmentLine.Y1 - startHandle.Height / 2);
            Canvas.SetLeft(startHandle, segmentLine.X1 - startHandle.Width / 2);
            Canvas.SetTop(endHandle, segmentLine.Y2 - endHandle.Height / 2);
            Canvas.SetLeft(endHandle, segmentLine.X2 - endHandle.Width / 2);
        }

        private void CalculatePoints()
        {
            // Order matters: the arrow step reads segmentLine, which is set here, and the labels
            // read offsetLineB, which the arrow step sets.
            _setInitialPoints();
            _setArrowPoints(new Point(segmentLine.X1, segmentLine.Y1), new Point(segmentLine.X2, segmentLine.Y2));
            _setLabelPositions();
        }


        private void _setInitialPoints()
        {
            // Scales fractions to pixels; on a 400-wide canvas, a Point1.X of 0.25 gives an X1 of
            // 100. The back line gets the same coordinates as the front line.
            segmentLine.X1 = segmentBackLine.X1 = Point1.X * SelectorCanvas.ActualWidth;
            segmentLine.X2 = segmentBackLine.X2 = Point2.X * SelectorCanvas.ActualWidth;
            segmentLine.Y1 = segmentBackLine.Y1 = Point1.Y * SelectorCanvas.ActualHeight;
            segmentLine.Y2 = segmentBackLine.Y2 = Point2.Y * SelectorCanvas.ActualHeight;
        }

        private void _setArrowPoints(Point p1, Point p2)
        {
            Point np1, np2, sp1, sp2, np3, sp3;
            Size size = new Size(SelectorCanvas.ActualWidth, SelectorCanvas.ActualHeight);

            // The six output points feed the line pairs below, and each A and B line gets
            // identical coordinates.
            Geometry2D.GetArrowPoints(ArrowToInsideAngle, size, p1, p2, out np1, out np2, out sp1, out sp2, out np3, out sp3);

            offsetLineB.X1 = offsetLineA.X1 = np2.X;
            offsetLineB.Y1 = offsetLineA.Y1 = np2.Y;
            offsetLineB.X2 = offsetLineA.X2 = np1.X;
            offsetLineB.Y2 = offsetLineA.Y2 = np1.Y;

            leaderLineB.X1 = leaderLineA.X1 = np2.X;
            leaderLineB.Y1 = leaderLineA.Y1 = np2.Y;
            extensionLineB.X1 = extensionLineA.X1 = np2.X;
            extensionLineB.Y1 = extensionLineA.Y1 = np2.Y;
            guideLineB.X1 = guideLineA.X1 = np1.X;
            guideLineB.Y1 = guideLineA.Y1 = np1.Y;
            hintLineB.X1 = hintLineA.X1 = np1.X;
            hintLineB.Y1 = hintLineA.Y1 = np1.Y;

            leaderLineB.X2 = leaderLineA.X2 = sp1.X;
            leaderLineB.Y2 = leaderLineA.Y2 = sp1.Y;
            guideLineB.X2 = guideLineA.X2 = np3.X;
            guideLineB.Y2 = guideLineA.Y2 = np3.Y;
            extensionLineB.X2 = extensionLineA.X2 = sp2.X;
            extensionLineB.Y2 = extensionLineA.Y2 = sp2.Y;
            hintLineB.X2 = hintLineA.X2 = sp3.X;
            hintLineB.Y2 = hintLineA.Y2 = sp3.Y;
        }


        private void _setLabelPositions()
        {
            // The segment's direction decides on which side of each offset-line point a label is
            // shifted by its own width or height.
            bool isXDescending = segmentLine.X1 >= segmentLine.X2;
            bool isYDescending = segmentLine.Y1 >= segmentLine.Y2;
            //Setting Label Position
            double left1 = Math.Max(offsetLineB.X1 - (isYDescending ? startLabel.ActualWidth : 0), 0);
            double top1 = Math.Max(offsetLineB.Y1 - (isXDescending ? 0 : startLabel.ActualHeight), 0);
            double left2 = Math.Max(offsetLineB.X2 - (isYDescending ? 0 : endLabel.ActualWidth), 0);
            double top2 = Math.Max(offsetLineB.Y2 - (isXDescending ? endLabel.ActualHeight : 0), 0);

            startLabel.Margin = new Thickness(
                Math.Min(SelectorCanvas.ActualWidth - startLabel.ActualWidth, left1),
                Math.Min(SelectorCanvas.ActualHeight - startLabel.ActualHeight, top1),
                0, 0);
            endLabel.Margin = new Thickness(
                Math.Min(SelectorCanvas.ActualWidth - endLabel.ActualWidth, left2),
                Math.Min(SelectorCanvas.ActualHeight - endLabel.ActualHeight, top2),
                0, 0);
        }




        //Dragging Code
        private void LineSegmenter_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored unless the left button is held and a handle has been entered.
            if (e.LeftButton != MouseButtonState.Pressed || DraggedAnchor == null)
                return;

            Point p = e.GetPosition(SelectorCanvas);
            // Clamps the pointer so the whole handle stays on the canvas. With a handle width of
            // 10 and a canvas width of 400, X 398 becomes 395 and X 2 becomes 5.
            double dx = Math.Min(p.X, SelectorCanvas.ActualWidth - DraggedAnchor.Width / 2), dy = Math.Min(p.Y, SelectorCanvas.ActualHeight - DraggedAnchor.Height / 2);
            dx = Math.Max(DraggedAnchor.Width / 2, dx);
            dy = Math.Max(DraggedAnchor.Height / 2, dy);

            if (DraggedAnchor == startHandle)
            {
                // Stored back as a fraction, so 395 on that canvas gives 0.9875.
                Point1.X = dx / (SelectorCanvas.ActualWidth);
                Point1.Y = dy / (SelectorCanvas.ActualHeight);
            }
            else if (DraggedAnchor == endHandle)
            {
                Point2.X = dx / (SelectorCanvas.ActualWidth);
                Point2.Y = dy / (SelectorCanvas.ActualHeight);
            }
            // The handle is placed directly here, so only CalculatePoints follows rather than the
            // full PlotPoints.
            Canvas.SetLeft(DraggedAnchor, dx - DraggedAnchor.Width / 2);
            Canvas.SetTop(DraggedAnchor, dy - DraggedAnchor.Height / 2);

            CalculatePoints();
        }

        private void LineSegmenter_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Later moves are ignored until a handle is entered again.
            DraggedAnchor = null;
        }

        private void Anchor_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse anchor = sender as Ellipse;
            // If sender is not an Ellipse, the cast yields null and no drag can start.
            DraggedAnchor = anchor;
        }


        private void LineSegmentSelector_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Pixel positions depend on the canvas size, so a resize recomputes them from the
            // stored fractions.
            PlotPoints();
        }
    }
}
