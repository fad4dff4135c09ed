/// <summary>
/// Exposes a heat-map cache through IHeatMapGenerator: the constructor creates one HeatMapCache,
/// each method passes its arguments to the cache method of the same name and returns its result,
/// and Dispose disposes the cache. The wrapper keeps no state beyond that cache.
/// </summary>
public class HeatMapGeneratorWrapper : System.IDisposable, IHeatMapGenerator {
    private readonly HeatMapCache _cache;
    /// <summary>
    /// options defaults to null and is handed on as is; HeatMapCache takes it before configReader,
    /// unlike this constructor.
    /// </summary>
    public HeatMapGeneratorWrapper(Gardalor.Archiving.IArchiveEventsReader archiveEventsReader, Gardalor.IPluginsConfigReader configReader, HeatMapOptions options = null) {
        _cache = new HeatMapCache(archiveEventsReader, options, configReader);
    }
    public void Dispose() {
        _cache.Dispose();
    }
    public System.Drawing.Bitmap GetImage(System.Guid cameraId) {
        return _cache.GetImage(cameraId);
    }
    /// <summary>
    /// cameraId is forwarded by reference, so any value the cache writes to it reaches the caller.
    /// </summary>
    public System.Drawing.Bitmap GetImageByRef(ref System.Guid cameraId) {
        return _cache.GetImageByRef(ref cameraId);
    }
    public System.Drawing.Bitmap GetLegendImage(System.Guid cameraId) {
        return _cache.GetLegendImage(cameraId);
    }
    public System.Drawing.Bitmap GetThumbnail(System.Guid cameraId) {
        return _cache.GetThumbnail(cameraId);
    }
    public System.Collections.Generic.Dictionary<System.Guid, bool> GetCameraEnabledMap() {
        return _cache.GetCameraEnabledMap();
    }
    public void ApplyParameters(CameraFieldOfViewPictureParameters parameters) {
        _cache.ApplyParameters(parameters);
    }
    public void StoreParameters(CameraFieldOfViewPictureParameters parameters) {
        _cache.StoreParameters(parameters);
    }
    public HeatMaps.Logic.MotionActivity<double> GetMotionActivity(System.Guid cameraId) {
        return _cache.GetMotionActivity(cameraId);
    }
    public HeatMaps.Logic.MotionActivity<double> GetMotionActivityByRef(ref System.Guid cameraId) {
        return _cache.GetMotionActivityByRef(ref cameraId);
    }
    public HeatMaps.GUI.ReportGenerator.HeatMapStatus GetStatus(System.Guid cameraId) {
        return _cache.GetStatus(cameraId);
    }
}
