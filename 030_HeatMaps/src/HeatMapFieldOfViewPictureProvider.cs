/*
 * Supplies heat-map pictures for camera field-of-view views: a settings editor and one bitmap per
 * channel. GetPicturesAsync keeps only the channels that have the heat-map analyst attached and
 * fills in the caller's parameters. It then builds a HeatMapGeneratorWrapper, and GetPictures
 * hands a cloned legend image for each channel to the stored callback before the wrapper is
 * disposed. Everything runs on the calling thread before GetPicturesAsync returns. The parameters
 * from the last call stay in _parameters and seed the next CreateSettingsEditor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

using Gardalor.Plans;

using HeatMaps.GUI;

using Localization;
using Strings = Localization.Strings;

internal class HeatMapFieldOfViewPictureProvider : ICameraFieldOfViewPictureProvider
{
    private readonly Guid _providerId = Guid.Parse("4784A804-3076-4021-B1FA-C2965E8C6086");

    private readonly Gardalor.IPluginClientToolSet _pluginClientToolSet;
    private readonly Guid _heatMapsSourceAnalystUid = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");

    private Action<GotPictureResult> _gotPictureCallback;

    private Guid _requestId;
    private List<Guid> _channels;

    private CameraFieldOfViewPictureParameters _parameters;

    private IHeatMapGenerator _recalculator;

    public Guid ProviderId => _providerId;

    public string Name => Strings.Plugins.HeatMaps.HeatMapOnScreenMessage;

    public bool IsAvailable => true;

    public HeatMapFieldOfViewPictureProvider(Gardalor.IPluginClientToolSet pluginClientToolSet)
    {
        _pluginClientToolSet = pluginClientToolSet;
    }

    public ICameraFieldOfViewPictureSettingsEditor CreateSettingsEditor()
    {
        // Starts from the parameters of the last GetPicturesAsync call. If none were stored, or
        // the last cast failed, it falls back to a range covering the current local day.
        var pictureParameters = this._parameters;
        if (pictureParameters == null)
        {
            // Local midnight today and tomorrow, converted to UTC. In a UTC+3 zone, for example,
            // the range runs from 21:00 UTC the previous day to 21:00 UTC today.
            var nowDtUtc = DateTime.Now.Date.ToUniversalTime();
            var tomorrowDtUtc = DateTime.Now.Date.AddDays(1).ToUniversalTime();
            pictureParameters = CameraFieldOfViewPictureParameters.Create(null, null, null, nowDtUtc, tomorrowDtUtc);
        }

        return new HeatMapSettingsEditor(pictureParameters);
    }

    public void GetPicturesAsync(
        IGetCameraFieldOfViewPictureParameters getPictureParameters,
        Action<GotPictureResult> gotBitmapCallback,
        Guid requestId,
        IEnumerable<Gardalor.IChannelDescription> channelDescriptions)
    {
        if (channelDescriptions == null)
        {
            return;
        }

        var heatMapChannels = this.GetListChannelDescriptions(channelDescriptions);

        if (heatMapChannels == null || heatMapChannels.Count == 0)
        {
            return;
        }

        // Assigned before the null check, so parameters of another type clear the stored state and
        // the next settings editor starts from defaults.
        _parameters = getPictureParameters as CameraFieldOfViewPictureParameters;
        if (this._parameters == null)
        {
            return;
        }

        // The cast keeps the caller's reference, so filling in missing readers from the tool set
        // also changes the object the caller passed in.
        if (_parameters.ArchiveEventsReader == null)
        {
            this._parameters.ArchiveEventsReader = this._pluginClientToolSet.ArchiveEventsReader;
        }

        if (_parameters.ConfigReader == null)
        {
            this._parameters.ConfigReader = this._pluginClientToolSet.ConfigReader;
        }

        var channelIdsList = heatMapChannels.Select(description => description.Id).ToList();

        _parameters.Query.ChannelIds = channelIdsList;
        // The list has at least one entry here because the empty case returned earlier; the first
        // channel becomes the single-channel query target.
        _parameters.Query.ChannelId = channelIdsList[0];

        _parameters.CameraIds = channelIdsList;
        _parameters.IsShowGrid = true;

        this._gotPictureCallback = gotBitmapCallback;
        this._requestId = requestId;
        this._channels = channelIdsList;

        this._recalculator = new HeatMapGeneratorWrapper(_parameters.ArchiveEventsReader, _parameters.ConfigReader, null);

        this._recalculator.ApplyParameters(this._parameters);

        this.GetPictures();

        this._recalculator.Dispose();
    }

    public bool IsPresentedOnChannel(Gardalor.IChannelDescription channelDescription)
    {
        if (channelDescription == null)
        {
            return false;
        }

        // A channel counts as a heat-map channel only when the fixed analyst id is among its
        // attached analysts.
        return channelDescription.AttachedAnalysts.Contains(_heatMapsSourceAnalystUid);
    }

    private void GetPictures()
    {
        foreach (Guid channel in _channels)
        {
            var channelHeatMap = this._recalculator.GetLegendImage(channel);
            if (channelHeatMap == null)
            {
                continue;
            }

            // The callback receives a full-size copy made with Bitmap.Clone, not the generator's
            // own bitmap. A channel whose legend image is null produces no result.
            var cloneMap = channelHeatMap.Clone(new Rectangle(0, 0, channelHeatMap.Width, channelHeatMap.Height), channelHeatMap.PixelFormat);
            var gotPictureResult = new GotPictureResult()
            {
                ChannelId = channel,
                ProviderId = ProviderId,
                RequestId = _requestId,
                ResultBitmap = cloneMap
            };

            this._gotPictureCallback(gotPictureResult);
        }
    }

    private List<Gardalor.IChannelDescription> GetListChannelDescriptions(IEnumerable<Gardalor.IChannelDescription> channelDescriptions)
    {
        return channelDescriptions.Where(IsPresentedOnChannel).ToList();
    }

    public void StopGetPictures(Guid requestId)
    {
    }
}
