/// <summary>
/// Bundles the settings for drawing a camera field-of-view heat-map picture: how it looks, which
/// cameras and time span it covers, its pixel size, and the generator and readers that supply the
/// data. Create builds a ready default set, and the copy constructor makes a copy with its own
/// camera list, so one set can be changed without touching the other's list. Apart from
/// IsColorUpdated, which reads and writes IsStyleChanged, every property is a plain field with no
/// checks, so nulls, zero sizes or negative values pass through unchanged.
/// </summary>
public class CameraFieldOfViewPictureParameters : Gardalor.Plans.IGetCameraFieldOfViewPictureParameters {
    private bool _isShowHeader;
    private bool _isShowLegend;
    private bool _isShowGrid;
    private bool _isShowFrame;
    private HeatMaps.Logic.ImageColorScheme _colorScheme;
    private HeatMaps.Logic.OpacityTypes _opacity;
    private HeatMaps.Logic.Scale _scaleType;
    private double _radius;
    private double _threshold;
    private System.Collections.Generic.List<System.Guid> _cameraIds;
    private HeatMapParameters _query;
    private System.Drawing.Size _imageSize;
    private HeatMapImageGenerator _style;
    private Gardalor.Archiving.IArchiveEventsReader _archiveEventsReader;
    private Gardalor.IPluginsConfigReader _configReader;
    private HeatMaps.Logic.NormMode _normalizationMode;
    /// <summary>
    /// Copies every setting except IsStyleChanged, which the new object starts as false. A null
    /// source throws NullReferenceException at the first read. Style, ArchiveEventsReader and
    /// ConfigReader are assigned directly rather than rebuilt.
    /// </summary>
    public CameraFieldOfViewPictureParameters(CameraFieldOfViewPictureParameters source) {
        IsShowHeader = source.IsShowHeader;
        IsShowLegend = source.IsShowLegend;
        IsShowGrid = source.IsShowGrid;
        IsShowFrame = source.IsShowFrame;
        ColorScheme = source.ColorScheme;
        Opacity = source.Opacity;
        ScaleType = source.ScaleType;
        Radius = source.Radius;
        Threshold = source.Threshold;
        // A null CameraIds stays null in the copy; otherwise the copy gets its own list, so adding
        // or removing ids on one object leaves the other's list as it was.
        if (source.CameraIds != null) {
            CameraIds = new System.Collections.Generic.List<System.Guid>(source.CameraIds);
        }
        ImageSize = new System.Drawing.Size(source.ImageSize.Width, source.ImageSize.Height);
        // Query is rebuilt through the HeatMapParameters constructor instead of sharing the
        // source's reference.
        Query = new HeatMapParameters(source.Query);
        Style = source.Style;
        ArchiveEventsReader = source.ArchiveEventsReader;
        ConfigReader = source.ConfigReader;
        NormalizationMode = source.NormalizationMode;
    }
    public CameraFieldOfViewPictureParameters() {
    }
    public bool IsShowHeader {
        get {
            return _isShowHeader;
        }
        set {
            _isShowHeader = value;
        }
    }
    public bool IsShowLegend {
        get {
            return _isShowLegend;
        }
        set {
            _isShowLegend = value;
        }
    }
    public bool IsShowGrid {
        get {
            return _isShowGrid;
        }
        set {
            _isShowGrid = value;
        }
    }
    public bool IsShowFrame {
        get {
            return _isShowFrame;
        }
        set {
            _isShowFrame = value;
        }
    }
    public HeatMaps.Logic.ImageColorScheme ColorScheme {
        get {
            return _colorScheme;
        }
        set {
            _colorScheme = value;
        }
    }
    public HeatMaps.Logic.OpacityTypes Opacity {
        get {
            return _opacity;
        }
        set {
            _opacity = value;
        }
    }
    public HeatMaps.Logic.Scale ScaleType {
        get {
            return _scaleType;
        }
        set {
            _scaleType = value;
        }
    }
    public double Radius {
        get {
            return _radius;
        }
        set {
            _radius = value;
        }
    }
    public double Threshold {
        get {
            return _threshold;
        }
        set {
            _threshold = value;
        }
    }
    public System.Collections.Generic.List<System.Guid> CameraIds {
        get {
            return _cameraIds;
        }
        set {
            _cameraIds = value;
        }
    }
    public HeatMapParameters Query {
        get {
            return _query;
        }
        set {
            _query = value;
        }
    }
    public System.Drawing.Size ImageSize {
        get {
            return _imageSize;
        }
        set {
            _imageSize = value;
        }
    }
    public HeatMapImageGenerator Style {
        get {
            return _style;
        }
        set {
            _style = value;
        }
    }
    public Gardalor.Archiving.IArchiveEventsReader ArchiveEventsReader {
        get {
            return _archiveEventsReader;
        }
        set {
            _archiveEventsReader = value;
        }
    }
    public Gardalor.IPluginsConfigReader ConfigReader {
        get {
            return _configReader;
        }
        set {
            _configReader = value;
        }
    }
    /// <summary>
    /// Set when the colours, scale or opacity differ from the last picture's, so that the cached layers take the new style.
    /// </summary>
    public bool IsStyleChanged { get; set; }
    /// <summary>IsStyleChanged under the name the report's settings set it (the colours were changed).</summary>
    public bool IsColorUpdated { get { return IsStyleChanged; } set { IsStyleChanged = value; } }
    public HeatMaps.Logic.NormMode NormalizationMode {
        get {
            return _normalizationMode;
        }
        set {
            _normalizationMode = value;
        }
    }
    /// <summary>
    /// Builds a default set for the given cameras and period: a blue-green-yellow-red,
    /// medium-opacity, linear style on an 800 by 600 image, with header and legend hidden and Coord
    /// normalisation. ScaleType, Radius, Threshold, IsShowGrid and IsShowFrame are left unset,
    /// giving Linear, 0, 0, false and false, so ScaleType still matches the Linear scale inside
    /// Style.
    /// </summary>
    public static CameraFieldOfViewPictureParameters Create(Gardalor.Archiving.IArchiveEventsReader archiveEventsReader, Gardalor.IPluginsConfigReader configReader, System.Collections.Generic.List<System.Guid> cameraIds, System.DateTime from, System.DateTime to) {
        // ChannelId is the first camera, or Guid.Empty when cameraIds is null or empty; hours run
        // 0 to 24 with DaysOfWeek null and durations 0 to 60. ChannelIds and CameraIds end up as
        // the same list object, so a later change to that list shows in both.
        HeatMapParameters query = new HeatMapParameters(){ChannelId = cameraIds != null && cameraIds.Count > 0 ? cameraIds[0] : System.Guid.Empty, FromTime = from, ToTime = to, FromHour = 0, ToHour = 24, MinimumDuration = 0, MaximumDuration = 60, DaysOfWeek = null, ChannelIds = cameraIds};
        // Style is built from the same scheme, scale and opacity that ColorScheme and Opacity
        // record, with OpacityLookup turning Medium into the generator's opacity value; change
        // both places together when altering a default.
        return new CameraFieldOfViewPictureParameters(){CameraIds = cameraIds, Style = new HeatMapImageGenerator(HeatMaps.Logic.ImageColorScheme.BlueGreenYellowRed, HeatMaps.Logic.Scale.Linear, OpacityLookup.GetOpacity(HeatMaps.Logic.OpacityTypes.Medium), 0d), ColorScheme = HeatMaps.Logic.ImageColorScheme.BlueGreenYellowRed, Opacity = HeatMaps.Logic.OpacityTypes.Medium, IsShowHeader = false, IsShowLegend = false, Query = query, ImageSize = new System.Drawing.Size(){Width = 800, Height = 600}, ArchiveEventsReader = archiveEventsReader, ConfigReader = configReader, NormalizationMode = HeatMaps.Logic.NormMode.Coord};
    }
}
