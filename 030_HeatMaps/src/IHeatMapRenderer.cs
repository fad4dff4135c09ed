/// <summary>
/// Draws motion activity, with or without a legend, or a blank bitmap.
/// </summary>
public interface IHeatMapRenderer {
    System.Drawing.Bitmap RenderMotionActivity(HeatMaps.Logic.MotionActivity<double> activity, bool showLegend);
    System.Drawing.Bitmap RenderBlank(System.Drawing.Size size, double factor);
}
