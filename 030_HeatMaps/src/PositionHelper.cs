/*
 * Places overlay shapes on a canvas that shows a centered floor plan image. Points in image
 * coordinates become canvas margins by adding half of the leftover width and height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

/// <summary>
/// Класс вычисления позиции разметки плана
/// </summary>
public static class PositionHelper
{
    /// <summary>
    /// The two corners may come in any order. Example: first point (50,40) and current point
    /// (20,100) give left 20, top 40, width 30 and height 60. On an 800-wide canvas with a 600-wide
    /// image, the left margin becomes 20 + 100 = 120.
    /// </summary>
    public static void PlaceRectangleBetweenPoints(Rectangle rec, Canvas canvas, Image floorPlanImage, Point firstPoint,
        Point currentPoint)
    {
        double hMargin = (canvas.ActualWidth - floorPlanImage.ActualWidth) / 2;
        double vMargin = (canvas.ActualHeight - floorPlanImage.ActualHeight) / 2;

        double LeftX = System.Math.Min(firstPoint.X, currentPoint.X);
        double TopY = System.Math.Min(firstPoint.Y, currentPoint.Y);

        double width = System.Math.Abs(firstPoint.X - currentPoint.X);
        double height = System.Math.Abs(firstPoint.Y - currentPoint.Y);

        rec.Margin = new Thickness(LeftX + hMargin, TopY + vMargin, 0, 0);
        rec.Width = width;
        rec.Height = height;
    }

    /// <summary>
    /// Only the element's top-left corner is moved; its size is left unchanged.
    /// </summary>
    public static void PlaceElementAtPoint(FrameworkElement el, Canvas canvas, Image floorPlanImage, Point currentPoint)
    {
        double hMargin = (canvas.ActualWidth - floorPlanImage.ActualWidth) / 2;
        double vMargin = (canvas.ActualHeight - floorPlanImage.ActualHeight) / 2;

        double LeftX = currentPoint.X;
        double TopY = currentPoint.Y;

        el.Margin = new Thickness(LeftX + hMargin, TopY + vMargin, 0, 0);
    }
}
