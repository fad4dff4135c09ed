/// <summary>
/// Contract for heat-map sources, met by HeatMapGeneratorWrapper: settings go in through
/// ApplyParameters or StoreParameters, then pictures, activity data and status are read per camera
/// id; implementers are also disposable.
/// </summary>
public interface IHeatMapGenerator : System.IDisposable {
    System.Drawing.Bitmap GetImage(System.Guid cameraId);
    /// <summary>
    /// The ref forms let an implementation write a camera id back to the caller.
    /// </summary>
    System.Drawing.Bitmap GetImageByRef(ref System.Guid cameraId);
    System.Drawing.Bitmap GetLegendImage(System.Guid cameraId);
    System.Drawing.Bitmap GetThumbnail(System.Guid cameraId);
    System.Collections.Generic.Dictionary<System.Guid, bool> GetCameraEnabledMap();
    void ApplyParameters(CameraFieldOfViewPictureParameters parameters);
    void StoreParameters(CameraFieldOfViewPictureParameters parameters);
    HeatMaps.Logic.MotionActivity<double> GetMotionActivity(System.Guid cameraId);
    HeatMaps.Logic.MotionActivity<double> GetMotionActivityByRef(ref System.Guid cameraId);
    HeatMaps.GUI.ReportGenerator.HeatMapStatus GetStatus(System.Guid cameraId);
}
