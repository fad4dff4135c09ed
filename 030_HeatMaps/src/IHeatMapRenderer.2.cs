/*
 * Contract that draws motion activity, or only an output size, as a bitmap at a scale.
 */
using HeatMaps.Logic;
using System.Drawing;

public interface IHeatMapRenderer
{
    #region methods

    Bitmap RenderHeatMap(MotionActivity<double> activity, double scale);

    Bitmap RenderHeatMapForSize(Size size, double scale);

    #endregion methods
}
