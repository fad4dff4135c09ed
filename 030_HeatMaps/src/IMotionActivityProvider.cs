/// <summary>
/// Looks up motion activity for the cameras and time span a HeatMapParameters query describes.
/// </summary>
public interface IMotionActivityProvider {
    HeatMaps.Logic.MotionActivity<double> GetMotionActivityByQuery(HeatMapParameters query);
}
