/*
 * Keeps per-camera heat map pictures, legend pictures and motion activity, rebuilt from one shared
 * parameter set. ApplyParameters creates a HeatMapCalculator, and StoreParameters then builds a
 * chain of bitmap panels for each camera id, renders it and fills the dictionaries below. The
 * getters only read those dictionaries, and the ByRef variants fall back to the first cached
 * entry. Panel chains persist across rebuilds in _layers, so an existing ActivityLayer and
 * HeatMapInfoPanel for a camera are relinked into the new chain rather than recreated.
 * ApplyParameters must run before StoreParameters does anything, and Dispose releases the cached
 * bitmaps and chain heads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Gardalor.Archiving;
using HeatMaps.GUI.ReportGenerator;
using HeatMaps.Logic;

public class HeatMapCache : System.IDisposable, IHeatMapGenerator
{
    private readonly Gardalor.Archiving.IArchiveEventsReader _archiveEventsReader;
    
    private readonly Gardalor.IPluginsConfigReader _pluginsConfigReader;
    
    /// <summary>
    /// Head of each camera's panel chain, keyed by channel id; GetNext walks from the outermost
    /// panel down to the BackgroundLayer.
    /// </summary>
    private readonly Dictionary<Guid, BitmapPanelBase> _layers = (new Dictionary<Guid, BitmapPanelBase>());
    
    private readonly Dictionary<Guid, Bitmap> _images = (new Dictionary<Guid, Bitmap>());
    
    private readonly Dictionary<Guid, Bitmap> _legendImages = (new Dictionary<Guid, Bitmap>());
    
    private readonly Dictionary<Guid, bool> _cameraEnabledMap = (new Dictionary<Guid, bool>());

    private readonly Dictionary<Guid, MotionActivity<double>> _motionActivities = (new Dictionary<Guid, MotionActivity<double>>());

    private readonly Dictionary<Guid, HeatMapStatus> _statuses = (new Dictionary<Guid, HeatMapStatus>());

    /// <summary>
    /// Set only by ApplyParameters; while null, StoreParameters returns without touching any cache.
    /// </summary>
    private HeatMapCalculator _calculator;
    
    private HeatMapParameters _parameters;
    
    private readonly HeatMapOptions _options;

    public HeatMapCache(
        Gardalor.Archiving.IArchiveEventsReader d,
        HeatMapOptions o,
        Gardalor.IPluginsConfigReader s)
    {
        this._archiveEventsReader = d;
        this._options = o;
        this._pluginsConfigReader = s;
    }

    public Bitmap GetImage(Guid d)
    {
        if (this._images.ContainsKey(d))
        {
            return this._images[d];
        }
        return null;
    }

    /// <summary>
    /// The key is checked against _images but the value is read from _motionActivities;
    /// StoreParameters fills both for the same camera ids.
    /// </summary>
    public MotionActivity<double> GetMotionActivity(Guid d)
    {
        if (this._images.ContainsKey(d))
        {
            return this._motionActivities[d];
        }
        return null;
    }

    /// <summary>
    /// On a miss, d is overwritten with the first key of _images and the first value of
    /// _motionActivities is returned, so callers must read d back to learn which camera they got.
    /// </summary>
    public MotionActivity<double> GetMotionActivityByRef(ref Guid d)
    {
        MotionActivity<double> motionActivity = this.GetMotionActivity(d);
        if (
            motionActivity == null 
            && this._images != null
            && this._motionActivities != null
            && this._motionActivities.Count > 0)
        {
            d = this._images.FirstOrDefault().Key;
            return this._motionActivities.FirstOrDefault().Value;
        }
        return motionActivity;
    }

    public HeatMapStatus GetStatus(Guid d)
    {
        if (this._images.ContainsKey(d))
        {
            return this._statuses[d];
        }
        return HeatMapStatus.NoArchive;
    }

    public Bitmap GetLegendImage(Guid d)
    {
        if (this._legendImages.ContainsKey(d))
        {
            return this._legendImages[d];
        }
        return null;
    }

    /// <summary>
    /// Walks the chain from its head and returns the render, with argument true, of the first panel
    /// that sits directly below a LegendLayer or HeatMapInfoPanel. For header -&gt; legend -&gt;
    /// activity -&gt; heat map -&gt; background, that is the ActivityLayer. If the head is neither
    /// kind, or no layers exist for d, the result is null.
    /// </summary>
    public Bitmap GetThumbnail(Guid d)
    {
        BitmapPanelBase passThrough = (this._layers.ContainsKey(d) ? this._layers[d] : null);
        BitmapPanelBase opacityFilter = null;
        
        BitmapPanelBase lastplugin = null;
        while (passThrough != null)
        {
            bool previousIsInfoPanel = lastplugin is HeatMapInfoPanel;
            bool previousIsLegend = lastplugin is LegendLayer;
            bool currentIsInfoPanel = passThrough is HeatMapInfoPanel;
            bool currentIsLegend = passThrough is LegendLayer;
            if ((previousIsLegend || previousIsInfoPanel) && !currentIsLegend && !currentIsInfoPanel)
            {
                opacityFilter = passThrough;
                break;
            }
            lastplugin = passThrough;
            passThrough = passThrough.GetNext();
        }
        return ((opacityFilter != null) ? opacityFilter.Render(true) : null);
    }

    /// <summary>
    /// Returns the live dictionary, which StoreParameters clears and refills, so a caller holding
    /// it sees later rebuilds.
    /// </summary>
    public Dictionary<Guid, bool> GetCameraEnabledMap()
    {
        return this._cameraEnabledMap;
    }

    /// <summary>
    /// Same fallback as GetMotionActivityByRef: when d has no image and any image is cached, d is
    /// replaced by the first cached key.
    /// </summary>
    public Bitmap GetImageByRef(ref Guid d)
    {
        Bitmap bitmap = this.GetImage(d);
        if (bitmap == null && this._images != null && this._images.Count != 0)
        {
            d = this._images.FirstOrDefault().Key;
            return this._images.FirstOrDefault().Value;
        }
        return bitmap;
    }

    /// <summary>
    /// The calculator is built from d.Query and d.NormalizationMode and is passed to BuildImage as
    /// the motion activity provider for every camera.
    /// </summary>
    public void ApplyParameters(CameraFieldOfViewPictureParameters d)
    {
        if (d == null)
        {
            return;
        }
        this._calculator = new HeatMapCalculator(
            this._archiveEventsReader,
            d.Query,
            d.NormalizationMode);

        this._parameters = d.Query;

        this.StoreParameters(d);
    }

    /// <summary>
    /// Returns early when no calculator exists yet or d is null.
    /// </summary>
    public void StoreParameters(CameraFieldOfViewPictureParameters d)
    {
        if (this._calculator == null)
        {
            return;
        }
        if (d == null)
        {
            return;
        }
        // Puts the query stored by ApplyParameters back on d; the loop below then mutates its
        // ChannelId per camera, so this object is shared with _parameters.
        d.Query = this._parameters;
        
        Dictionary<Guid, bool> archiveCoverage = this._calculator.GetChannelAvailability();
        this._cameraEnabledMap.Clear();
        foreach (KeyValuePair<Guid, bool> keyValuePair in archiveCoverage)
        {
            this._cameraEnabledMap.Add(keyValuePair.Key, keyValuePair.Value);
        }
        
        Dictionary<Guid, MotionActivity<double>> activities = new Dictionary<Guid, MotionActivity<double>>();
        Dictionary<Guid, Bitmap> heatmapBitmaps = new Dictionary<Guid, Bitmap>();
        Dictionary<Guid, Bitmap> clearwayBitmaps = new Dictionary<Guid, Bitmap>();
        // Results go into local dictionaries first, so a failure or a duplicate camera id (Add
        // throws) leaves the cached dictionaries as they were.
        foreach (Guid at in d.CameraIds)
        {
            // BuildImage reads the channel id from the query, so it must be set before each build.
            d.Query.ChannelId = at;
            var heatmapBitmap = this.BuildImage(d, this._calculator);
            heatmapBitmaps.Add(at, heatmapBitmap);

            MotionActivity<double> activity;
            // Must follow BuildImage, which stores the chain in _layers that this call renders and
            // searches.
            var clearwayBitmap = this.CreateLegendImage(at, out activity);
            clearwayBitmaps.Add(at, clearwayBitmap);
            activities.Add(at, activity);
        }

        this._images.Clear();
        foreach (KeyValuePair<Guid, Bitmap> keyValuePair in heatmapBitmaps)
        {
            this._images.Add(keyValuePair.Key, keyValuePair.Value);
        }
        this._motionActivities.Clear();
        foreach (KeyValuePair<Guid, MotionActivity<double>> keyValuePair in activities)
        {
            this._motionActivities.Add(keyValuePair.Key, keyValuePair.Value);
        }
        this._legendImages.Clear();
        foreach (KeyValuePair<Guid, Bitmap> keyValuePair in clearwayBitmaps)
        {
            this._legendImages.Add(keyValuePair.Key, keyValuePair.Value);
        }
    }

    /// <summary>
    /// Releases the bitmaps and chain heads but does not empty the dictionaries.
    /// </summary>
    public void Dispose()
    {
        foreach (Bitmap bitmap in this._images.Values)
        {
            bitmap.Dispose();
        }
        foreach (Bitmap bitmap in this._legendImages.Values)
        {
            bitmap.Dispose();
        }
        foreach (BitmapPanelBase opacityFilter in this._layers.Values)
        {
            opacityFilter.Dispose();
        }
    }

    /// <summary>
    /// Builds the chain from the inside out: a black BackgroundLayer of ImageSize, wrapped by a new
    /// HeatMapLayer, then an ActivityLayer, an optional LegendLayer and an optional
    /// HeatMapInfoPanel, each taking the previous panel as its next. The new head replaces the old
    /// one in _layers and is rendered with argument false.
    /// </summary>
    private Bitmap BuildImage(CameraFieldOfViewPictureParameters pictureParameters, IMotionActivityProvider activityProvider)
    {
        if (pictureParameters == null)
        {
            return null;
        }
        Guid currentId = pictureParameters.Query.ChannelId;
        ActivityLayer renderTargetAccumulator = null;
        LegendLayer legendImageProvider = null;
        HeatMapInfoPanel headerImageProvider = null;
        BitmapPanelBase cachedPlugin = (this._layers.ContainsKey(currentId) ? this._layers[currentId] : null);
        // Scans the previous chain for this camera for an ActivityLayer and a HeatMapInfoPanel to
        // reuse; the last match found along the chain wins.
        while (cachedPlugin != null)
        {
            ActivityLayer asDisposable = cachedPlugin as ActivityLayer;
            if (asDisposable != null)
            {
                renderTargetAccumulator = asDisposable;
            }
            HeatMapInfoPanel headerProvider = cachedPlugin as HeatMapInfoPanel;
            if (headerProvider != null)
            {
                headerImageProvider = headerProvider;
            }
            cachedPlugin = cachedPlugin.GetNext();
        }
        BitmapPanelBase terminatingPlugin = new BackgroundLayer(pictureParameters.ImageSize, Color.Black);
        terminatingPlugin = new HeatMapLayer(this._archiveEventsReader, this._options, this._pluginsConfigReader, terminatingPlugin, pictureParameters.Query);
        // Style settings must be applied before the ActivityLayer or legend generator below read
        // pictureParameters.Style.
        pictureParameters.Style.SetSettings(
            pictureParameters.ColorScheme,
            pictureParameters.ScaleType,
            OpacityLookup.GetOpacity(pictureParameters.Opacity),
            pictureParameters.Threshold);
        // A new ActivityLayer gets the current query, style and provider; a reused one gets a new
        // query and provider only when IsShowGrid is set, and a new style only when IsStyleChanged
        // is set.
        if (renderTargetAccumulator == null)
        {
            terminatingPlugin = new ActivityLayer(this._pluginsConfigReader, terminatingPlugin, pictureParameters.Query, pictureParameters.Style, activityProvider);
        }
        else
        {
            if (pictureParameters.IsShowGrid)
            {
                renderTargetAccumulator.SetParameters(pictureParameters.Query);
                renderTargetAccumulator.SetActivityProvider(activityProvider);
            }
            if (pictureParameters.IsStyleChanged)
            {
                renderTargetAccumulator.SetSource(pictureParameters.Style);
            }
            // Relinking is required because the inner HeatMapLayer and BackgroundLayer are always
            // freshly created.
            renderTargetAccumulator.SetNext(terminatingPlugin);
            terminatingPlugin = renderTargetAccumulator;
        }
        if (pictureParameters.IsShowLegend)
        {
            HeatMapImageGenerator legendSource = new HeatMapImageGenerator(pictureParameters.Style.Palette, pictureParameters.Style.ScaleType);
            if (legendImageProvider == null)
            {
                terminatingPlugin = new LegendLayer(terminatingPlugin, pictureParameters.Query, legendSource);
            }
            else
            {
                if (pictureParameters.IsStyleChanged)
                {
                    legendImageProvider.SetSource(legendSource);
                }
                legendImageProvider.SetNext(terminatingPlugin);
                terminatingPlugin = legendImageProvider;
            }
        }
        // A reused header panel has its query refreshed only when IsShowGrid is set; when
        // IsShowHeader is false the header is left out of the new chain.
        if (pictureParameters.IsShowHeader)
        {
            if (headerImageProvider == null)
            {
                terminatingPlugin = new HeatMapInfoPanel(this._pluginsConfigReader, terminatingPlugin, pictureParameters.Query);
            }
            else
            {
                if (pictureParameters.IsShowGrid)
                {
                    headerImageProvider.SetParameters(pictureParameters.Query);
                }
                headerImageProvider.SetNext(terminatingPlugin);
                terminatingPlugin = headerImageProvider;
            }
        }
        if (this._layers.ContainsKey(currentId))
        {
            this._layers[currentId] = terminatingPlugin;
        }
        else
        {
            this._layers.Add(currentId, terminatingPlugin);
        }
        return this._layers[currentId].Render(false);
    }
    
    /// <summary>
    /// Renders the chain head with argument true and returns that bitmap together with the
    /// MotionActivity of the last ActivityLayer found along the chain. If the chain has no
    /// ActivityLayer, it returns null and activity stays null.
    /// </summary>
    private Bitmap CreateLegendImage(Guid currentId, out MotionActivity<double> activity)
    {
        ActivityLayer renderTargetAccumulator = null;
        BitmapPanelBase cachedPlugin = (this._layers.ContainsKey(currentId) ? this._layers[currentId] : null);
        activity = null;
        Bitmap bitmapCopy = cachedPlugin.Render(true);
        while (cachedPlugin != null)
        {
            ActivityLayer asDisposable = cachedPlugin as ActivityLayer;
            if (asDisposable != null)
            {
                renderTargetAccumulator = asDisposable;
            }
            cachedPlugin = cachedPlugin.GetNext();
        }
        if (renderTargetAccumulator != null)
        {
            activity = renderTargetAccumulator.MotionActivity;
            return bitmapCopy;
        }
        return null;
    }
}
