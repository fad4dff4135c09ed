/*
 * Lets the user move and resize one rectangular zone on a Canvas, with four edge handles and a
 * figure icon that follow it. The constructor places the given Rectangle, creates the handles and
 * the icon, and hooks MouseDown on the rectangle and on every handle. MouseDown picks a drag mode
 * from where the press landed and starts a WPF drag-drop with the rectangle as its data. ApplyDrag
 * works out new bounds from the pointer anchor and the start bounds, clamps them into the allowed
 * area, and repositions the rectangle, icon and handles. SaveStartBounds fixes the current bounds
 * as the start for the next drag, and SetHighlighted switches between visible and hidden styling.
 */
using CrowdCounter.Client;
using CrowdCounter.Common;
using GUISDK.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

public class ZoneBoxEditor
{
    /// <summary>
    /// Loads a named vector shape from a resource file under the application path; it becomes the
    /// icon drawn in the zone's corner.
    /// </summary>
    private readonly StreamGeometry humanGeometr = BitmapImageUtils.GetStreamGeomFromFile(
        System.IO.Path.Combine(AppInfo.GetClientToolSet().AppPath, "Resources\\vectorpicts.dat"),
        "FilledHuman");
    public Rectangle ZoneRectangle;

    /// <summary>
    /// Order matches _anchorPoints (left, right, top, bottom); the first two get horizontal resize
    /// cursors.
    /// </summary>
    public Rectangle[] Handles;
    /// <summary>
    /// Position of each handle's centre inside the zone, as fractions of width and height.
    /// </summary>
    private readonly Point[] _anchorPoints;

    /// <summary>
    /// Bounds when the current drag began; a Move adds the pointer's total offset to these.
    /// </summary>
    public double DragStartX;
    public double DragStartY;
    public double DragStartWidth;
    public double DragStartHeight;
    public double ZoneX;
    public double ZoneY;
    public double ZoneWidth;
    public double ZoneHeight;

    /// <summary>
    /// Pointer position at MouseDown, in the parent panel's coordinates.
    /// </summary>
    Point anchor;
    DragMode _dragMode;
    /// <summary>
    /// Area the zone is clamped into after every drag step.
    /// </summary>
    Rect allowedZone;

    /// <summary>
    /// Handle side in pixels; integer HandleSize / 2 = 4 is the hit tolerance in CalculateHit.
    /// </summary>
    public const int HandleSize = 9;

    /// <summary>
    /// Человечек
    /// </summary>
    public Shape CenterIcon;

    
    public ZoneBoxEditor(Rectangle magnifier, Rect zoneRect, Canvas parent, Rect allowedZone)
    {
        Canvas.SetLeft(magnifier, zoneRect.Left);
        Canvas.SetTop(magnifier, zoneRect.Top);
        magnifier.Width = zoneRect.Width;
        magnifier.Height = zoneRect.Height;
        magnifier.InvalidateVisual();

        // Тут актуальные значения координат прямоугольника
        ZoneX = zoneRect.X;
        ZoneY = zoneRect.Y;
        ZoneWidth = zoneRect.Width;
        ZoneHeight = zoneRect.Height;

        // Start bounds equal the live bounds, so a Move before any SaveStartBounds starts from the
        // initial position.
        DragStartX = zoneRect.X;
        DragStartY = zoneRect.Y;
        DragStartWidth = zoneRect.Width;
        DragStartHeight = zoneRect.Height;

        ZoneRectangle = magnifier;
        ZoneRectangle.AllowDrop = true; // Чтобы можно было переносить
        ZoneRectangle.MouseDown += MouseDown;

        this.allowedZone = allowedZone;

        _anchorPoints = new[]
        {
            new Point(0, 0.5), //left
            new Point(1, 0.5), //right
            new Point(0.5, 0), //top
            new Point(0.5, 1), //bottom
        };

        Handles = new Rectangle[4];

        for (int i = 0; i < Handles.Length; i++)
        {
            var handle = new Rectangle
            {
                StrokeThickness = 1,
                Stroke = new SolidColorBrush(Colors.YellowGreen),
                Fill = new SolidColorBrush() { Color = Colors.YellowGreen }
            };

            handle.Cursor = i < 2 ? Cursors.SizeWE : Cursors.SizeNS;
            handle.AllowDrop = true; // Чтобы можно было переносить
            handle.MouseDown += MouseDown;
            Handles[i] = handle;
            // Handles are added before the zone rectangle with the same ZIndex, so the rectangle
            // is drawn above them until SetHighlighted raises it further.
            parent.Children.Add(handle);
            Panel.SetZIndex(handle, 1);
        }

        parent.Children.Add(magnifier);
        Panel.SetZIndex(magnifier, 1);

        var streamGeometry = humanGeometr;

        var height = streamGeometry.Bounds.Height;
        const double my_height = 30;
        // Scales the icon to 30 pixels tall with the same factor on both axes: a shape 60 high
        // gives 0.5 and keeps its proportions.
        var coefficient = my_height / height;

        var trans = new ScaleTransform(coefficient, coefficient);
        var finalGeometry = Geometry.Combine(streamGeometry, streamGeometry, GeometryCombineMode.Union, trans);
        // Freezing makes the geometry unmodifiable.
        finalGeometry.Freeze();

        CenterIcon = new Path { Data = finalGeometry, Stretch = Stretch.Fill, Fill = Brushes.Chartreuse };
        parent.Children.Add(CenterIcon);
        Canvas.SetLeft(CenterIcon, ZoneX + 2);
        Canvas.SetTop(CenterIcon, ZoneY + 2);
        CenterIcon.InvalidateVisual();
    }

    /// <summary>
    /// Возвращает тип попадания точки в одну из зон прямоугольника
    /// </summary>
    private DragMode CalculateHit(Point point)
    {
        // Offsets are taken from the zone's top-left corner. Left and right handles need both
        // coordinates within 4 pixels of an edge midpoint, while top and bottom only test y, so
        // the whole width of those edges counts. Example for a 100x50 zone at (0,0): (98,26) gives
        // ResizeRight, (50,48) gives ResizeBottom, (50,20) gives Move.
        var dx = point.X - (ZoneX);
        var dy = point.Y - (ZoneY);

        if (
            (Math.Abs(dx - ZoneWidth) < HandleSize / 2) &&
            (Math.Abs(dy - ZoneHeight / 2) < HandleSize / 2))
            return DragMode.ResizeRight;
        else if (
            (Math.Abs(dx) < HandleSize / 2) &&
            (Math.Abs(dy - ZoneHeight / 2) < HandleSize / 2))
            return DragMode.ResizeLeft;
        else if (
            (Math.Abs(dy - ZoneHeight) < HandleSize / 2))
            return DragMode.ResizeBottom;
        else if(
            (Math.Abs(dy) < HandleSize / 2))
            return DragMode.ResizeTop;
        else
            return DragMode.Move;
    }

    public DragMode CurrentDragMode
    {
        get { return _dragMode; }
        set { _dragMode = value; }
    }

    private void MouseDown(object sender, MouseButtonEventArgs args)
    {
        // Without a Panel parent there is nothing to take the position against, so the press is
        // ignored.
        Panel parent = ZoneRectangle.Parent as Panel;
        if (parent == null)
            return;
        anchor = args.GetPosition(parent);
        _dragMode = CalculateHit(anchor);

        // Move drags report DragDropEffects.Move and every resize reports Link; DoDragDrop does
        // not return until the drag operation ends.
        DragDropEffects dropEffect = (_dragMode == DragMode.Move) ? DragDropEffects.Move : DragDropEffects.Link;
        DragDrop.DoDragDrop(ZoneRectangle, ZoneRectangle, dropEffect);
    }

    private void FitInAllowed()
    {
        // Only the position is shifted, never the size, and right/bottom run after left/top: in an
        // allowed area of 0..100, X = -5 with width 120 first becomes 0, then -20.
        if (ZoneX < allowedZone.Left)
            ZoneX = allowedZone.Left;
        if (ZoneX + ZoneWidth > allowedZone.Right)
            ZoneX = allowedZone.Right - ZoneWidth;
        if (ZoneY < allowedZone.Top)
            ZoneY = allowedZone.Top;
        if (ZoneY + ZoneHeight > allowedZone.Bottom)
            ZoneY = allowedZone.Bottom - ZoneHeight;
    }

    public void SaveStartBounds()
    {
        DragStartX = ZoneX;
        DragStartY = ZoneY;
        DragStartWidth = ZoneWidth;
        DragStartHeight = ZoneHeight;
        // Setting None means ApplyDrag leaves the bounds unchanged until the next MouseDown picks
        // a mode.
        _dragMode = DragMode.None;
    }

    public void ApplyDrag(Point current)
    {
        switch (_dragMode)
        {
            case DragMode.None:
                // nothing to do; shouldn't get here
                break;

            // Uses the start bounds plus the total offset from the anchor, not a step-by-step
            // delta.
            case DragMode.Move:
                // move the rectangle by the same delta
                var dx = current.X - anchor.X;
                var dy = current.Y - anchor.Y;
                ZoneX = DragStartX + dx;
                ZoneY = DragStartY + dy;
                break;

            case DragMode.ResizeBottom:
                // The top edge stays fixed and the height never drops below 10: ZoneY 100 with the
                // pointer at 105 gives height 10, not 5.
                ZoneHeight = Math.Max(current.Y - ZoneY, 10);
                break;

            case DragMode.ResizeTop:
                // The bottom edge ZoneY + ZoneHeight is kept: Y 100, H 50 and the pointer at 120
                // give H 30 and Y 120.
                ZoneHeight = Math.Max(ZoneY + ZoneHeight - current.Y, 10);
                ZoneY = current.Y;
                break;

            case DragMode.ResizeRight:
                ZoneWidth = Math.Max(current.X - ZoneX, 10);
                break;

            case DragMode.ResizeLeft:
                ZoneWidth = Math.Max(ZoneX + ZoneWidth - current.X, 10);
                ZoneX = current.X;
                break;
        }

        // Clamping runs after every mode, so a Move cannot push the zone out of the allowed area.
        FitInAllowed();

        // The canvas is touched only when the bounds differ from what the canvas shows by more
        // than 0.001.
        if (Math.Abs(ZoneX - Canvas.GetLeft(ZoneRectangle)) > 0.001
            || Math.Abs(ZoneY - Canvas.GetTop(ZoneRectangle)) > 0.001
            || Math.Abs(ZoneWidth - ZoneRectangle.Width) > 0.001
            || Math.Abs(ZoneHeight - ZoneRectangle.Height) > 0.001)
        {
            Canvas.SetLeft(ZoneRectangle, ZoneX);
            Canvas.SetTop(ZoneRectangle, ZoneY);
            ZoneRectangle.Width = ZoneWidth;
            ZoneRectangle.Height = ZoneHeight;
            ZoneRectangle.InvalidateVisual();

            // Двигаем человечка
            Canvas.SetLeft(CenterIcon, ZoneX + 2);
            Canvas.SetTop(CenterIcon, ZoneY + 2);
            CenterIcon.InvalidateVisual();
        }

        const bool undef = true;
        // Handles are repositioned and shown visible after every drag step.
        UpdateResizers(undef);
    }
    
    public void UpdateResizers(bool isShowing)
    {
        for (int i = 0; i < Handles.Length; i++)
        {
            Rectangle anchor = Handles[i];
            // Subtracting 4 centres the 9-pixel handle on its anchor: the right handle of a zone
            // at X 10, width 100 gets left 106.
            Canvas.SetLeft(anchor, ZoneX + ZoneWidth * _anchorPoints[i].X - 4);
            Canvas.SetTop(anchor, ZoneY + ZoneHeight * _anchorPoints[i].Y - 4);

            anchor.Width = HandleSize;
            anchor.Height = HandleSize;

            if (isShowing)
            {
                anchor.Stroke = new SolidColorBrush(Colors.YellowGreen);
                anchor.Fill = new SolidColorBrush(Colors.YellowGreen);
            }
            else
            {
                // Hidden handles keep their size and position but use fully transparent brushes; a
                // transparent non-null brush stays hit-testable in WPF.
                anchor.Stroke = new SolidColorBrush() { Color = Colors.Red, Opacity = 0.0 };
                anchor.Fill = new SolidColorBrush() { Color = Colors.Red, Opacity = 0.0 };
            }
        }
    }

    public void SetHighlighted(bool bigBorder)
    {
        // Highlighted means a 1-pixel border, a 40% fill and a visible icon; otherwise there is no
        // border, the fill is transparent and the icon is hidden.
        if (bigBorder)
        {
            ZoneRectangle.StrokeThickness = 1;
            ZoneRectangle.Stroke = new SolidColorBrush(Colors.YellowGreen);
            ZoneRectangle.Fill = new SolidColorBrush() { Color = Colors.YellowGreen, Opacity = 0.4 };
            CenterIcon.Opacity = 1.0;
        }
        else
        {
            ZoneRectangle.StrokeThickness = 0;
            ZoneRectangle.Stroke = new SolidColorBrush(Colors.YellowGreen);
            ZoneRectangle.Fill = new SolidColorBrush() { Color = Colors.YellowGreen, Opacity = 0.0 };
            CenterIcon.Opacity = 0.0;
        }

        ZoneRectangle.Cursor = Cursors.Hand;
        UpdateResizers(bigBorder);

        // ZIndex 20 puts the zone above its handles, which sit at ZIndex 1.
        Panel.SetZIndex(ZoneRectangle, 20);
    }
}
