/*
 * Contract for producing a bitmap at a given opacity, either from double-valued motion activity or
 * from a size alone.
 */
using HeatMaps.Logic;
using System.Drawing;

public interface IHeatMapRenderer
{
    Bitmap RenderHeatMap(MotionActivity<double> activity, double opacity);

    Bitmap RenderHeatMapForSize(Size size, double opacity);
}
