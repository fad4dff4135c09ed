using System.Drawing;
using HeatMaps.Logic;

/// <summary>
/// Draws a motion-activity field (values 0..1, row by row) as a picture of the field's size.
/// </summary>
public abstract class ActivityImageGenerator
{
    /// <summary>
    /// The caller disposes the bitmap; null for an empty field. With normalize set, the field's values are
    /// first divided by its maximum.
    /// </summary>
    public abstract Bitmap RenderMotionActivity(MotionActivity<double> activity, bool normalize);
}
