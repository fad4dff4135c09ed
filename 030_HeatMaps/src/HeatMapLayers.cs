using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Archiving;
using HeatMaps.Logic;

/// <summary>The bottom of a heat-map picture (HeatMapCache.BuildImage): a plain colour of the picture's size.</summary>
public class BackgroundLayer : BitmapPanelBase
{
    private readonly Size _size;
    private readonly Color _color;

    public BackgroundLayer(Size size, Color color)
    {
        _size = size;
        _color = color;
    }

    protected override Rectangle RenderBounds => new Rectangle(Point.Empty, _size);

    protected override bool IsBackdrop => true;

    protected override void InvalidateInner()
    {
        _cachedValue = new Bitmap(Math.Max(1, _size.Width), Math.Max(1, _size.Height));
        using (var g = Graphics.FromImage(_cachedValue))
            g.Clear(_color);
        _invalidated = false;
    }
}

/// <summary>The camera's own picture under the heat map: the archive's frame nearest to the end of the query.</summary>
public class HeatMapLayer : BitmapPanelBase
{
    private readonly IArchiveEventsReader _archiveEventsReader;
    private readonly HeatMapParameters _query;

    public HeatMapLayer(IArchiveEventsReader archiveEventsReader, HeatMapOptions options, IPluginsConfigReader configReader,
        BitmapPanelBase baseProvider, HeatMapParameters query)
    {
        _archiveEventsReader = archiveEventsReader;
        BaseProvider = baseProvider;
        _query = query;
    }

    protected override Rectangle RenderBounds => Rectangle.Empty;

    protected override bool IsBackdrop => true;

    protected override void InvalidateInner()
    {
        _invalidated = false;
        if (_archiveEventsReader == null
            || !_archiveEventsReader.FindVideoFrameNearest(_query.ChannelId, _query.ToTime, out int width, out int height, out int stride,
                out int format, out byte[] bytes, out DateTime? _) || bytes == null)
            return;
        var frame = new Bitmap(width, height, format == 32 ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb);
        var data = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, frame.PixelFormat);
        var row = Math.Min(stride, data.Stride);
        for (var y = 0; y < height; y++)
            Marshal.Copy(bytes, y * stride, data.Scan0 + y * data.Stride, row);
        frame.UnlockBits(data);
        _cachedValue = frame;
    }
}

/// <summary>The motion activity of the query's channel, coloured by the style, over the whole picture.</summary>
public class ActivityLayer : BitmapPanelBase
{
    private HeatMapParameters _query;
    private HeatMapImageGenerator _style;
    private IMotionActivityProvider _activityProvider;

    public ActivityLayer(IPluginsConfigReader configReader, BitmapPanelBase baseProvider, HeatMapParameters query,
        HeatMapImageGenerator style, IMotionActivityProvider activityProvider)
    {
        BaseProvider = baseProvider;
        _query = query;
        _style = style;
        _activityProvider = activityProvider;
    }

    /// <summary>The activity last drawn; null when the channel has none.</summary>
    public MotionActivity<double> MotionActivity { get; private set; }

    public void SetParameters(HeatMapParameters query)
    {
        _query = query;
        _invalidated = true;
    }

    public void SetActivityProvider(IMotionActivityProvider activityProvider)
    {
        _activityProvider = activityProvider;
        _invalidated = true;
    }

    public void SetSource(HeatMapImageGenerator style)
    {
        _style = style;
        _invalidated = true;
    }

    protected override Rectangle RenderBounds => Rectangle.Empty;

    protected override void InvalidateInner()
    {
        _cachedValue?.Dispose();
        MotionActivity = _activityProvider.GetMotionActivityByQuery(_query);
        _cachedValue = _style.RenderMotionActivity(MotionActivity, false);
        _invalidated = false;
    }
}

/// <summary>The colour scale of the style, from no motion to the most, as a strip along the bottom of the picture.</summary>
public class LegendLayer : BitmapPanelBase
{
    private const int StripHeight = 12;
    private const int Steps = 256;
    private HeatMapImageGenerator _source;

    public LegendLayer(BitmapPanelBase baseProvider, HeatMapParameters query, HeatMapImageGenerator source)
    {
        BaseProvider = baseProvider;
        _source = source;
    }

    public void SetSource(HeatMapImageGenerator source)
    {
        _source = source;
        _invalidated = true;
    }

    protected override Rectangle RenderBounds =>
        new Rectangle(0, Math.Max(0, PictureSize.Height - StripHeight), Math.Max(1, PictureSize.Width), StripHeight);

    protected override void InvalidateInner()
    {
        _cachedValue?.Dispose();
        var ramp = new double[Steps];
        for (var i = 0; i < Steps; i++)
            ramp[i] = (double)i / (Steps - 1);
        _cachedValue = _source.RenderMotionActivity(new MotionActivity<double> { Field = ramp, Width = Steps, Height = 1 }, false);
        _invalidated = false;
    }
}
