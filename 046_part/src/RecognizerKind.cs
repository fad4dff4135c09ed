using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor.Primitives;
using PlateRecognition.Common.CountryParsing;
using PlateRecognition.Common.Settings.AutoMarshal;
using Recar2;
using Recar2.Core;
using Recar2.Protection;

/// <summary>
/// The Recar2 engine as the AutoMarshal Light analysts share it (missing from the repository, written from its
/// caller): one VideoCore for the process, created at the first channel; each analyst takes a free channel of it,
/// fed by an AnalyticProcessor and set up from the analyst's settings. The core's protection decides whether the
/// engine runs at all.
/// </summary>
internal sealed class RecognizerKind
{
    public static readonly RecognizerKind Default = new RecognizerKind();

    private readonly object _sync = new object();
    private readonly Dictionary<Guid, IVideoChannel> _channels = new Dictionary<Guid, IVideoChannel>();
    private VideoCore _core;
    private Exception _failure;

    public event EventHandler<NumberRecognizedEventArgs> NumberRecognized;

    /// <exception cref="ProtectionException">The engine's licence refuses.</exception>
    public IVideoChannel CreateChannel(AutoMarshalChannelSettings channelSettings, AutoMarshalGeneralSettings generalSettings, string name, Guid channelId)
    {
        lock (_sync)
        {
            var core = GetCore();
            var channel = core.Channels.FirstOrDefault(c => !_channels.Values.Contains(c))
                ?? throw new PlateRecognition.CarException("The licence of the recognition engine allows no more channels.");
            channel.ChannelName = name;
            channel.SetVideoSource(core.VideoManager.GetVideoSourceProvider<AnalyticProcessorProvider>());
            ApplySettings(core, channel, channelSettings, generalSettings);
            _channels[channelId] = channel;
            return channel;
        }
    }

    public void RemoveChannel(Guid channelId)
    {
        lock (_sync)
        {
            if (!_channels.TryGetValue(channelId, out var channel))
                return;
            _channels.Remove(channelId);
            channel.SetVideoSource(_core.VideoManager.DefaultVideoSource);
        }
    }

    /// <summary>What the client's settings window shows: the engine's state, version and plate models, and the channel defaults.</summary>
    public object GetState()
    {
        ModuleState state;
        string info = null;
        var countries = new Dictionary<Country, Dictionary<string, Stencil>>();
        lock (_sync)
        {
            try
            {
                var core = GetCore();
                state = ModuleState.Ready;
                info = core.FullVersion;
                foreach (var model in core.Settings.Models)
                    countries[new Country(model.Id, model.Id)] = model.Stencils.ToDictionary(s => s.Id, s => new Stencil(s.Id, model.Id, null));
            }
            catch (Exception ex)
            {
                state = ex is ProtectionException ? ModuleState.LicenseFileOrUsbKeyNotFound : ModuleState.Error;
                info = ex.Message;
            }
        }
        return new ServerCoreSettings(new CommonCoreParameters(info, null, state) { AvailableCountries = countries }, new AutoMarshalChannelSettings());
    }

    /// <summary>The core, created, initialized and started on first use; a refused start is not retried.</summary>
    private VideoCore GetCore()
    {
        if (_core != null)
            return _core;
        if (_failure != null)
            throw _failure;
        try
        {
            var core = new VideoCore(new VideoCoreInitializationParameters { LookupVideoSources = false });
            core.VideoManager.RegisterVideoSourceProvider(new AnalyticProcessorProvider(), metadata: null);
            core.Initialize();
            core.NumberRecognized += (s, e) => NumberRecognized?.Invoke(this, e);
            core.Start();
            _core = core;
            return core;
        }
        catch (Exception ex)
        {
            _failure = ex;
            throw;
        }
    }

    /// <summary>
    /// The analyst's settings in the engine's terms: the recognition area and plate sizes (fractions of the frame),
    /// the decision rules, the blocked repeats and directions (entry is down the frame, exit up, as the engine's
    /// vehicle directions have it), the motion detector, and the countries as the enabled plate models.
    /// </summary>
    private static void ApplySettings(VideoCore core, IVideoChannel channel, AutoMarshalChannelSettings channelSettings, AutoMarshalGeneralSettings generalSettings)
    {
        var coreSettings = core.Settings.Channel(channel.Id);
        var area = channelSettings.RecognitionArea;
        coreSettings.Roi.Value = new[]
        {
            new[]
            {
                new PointF((float)area.Left, (float)area.Top), new PointF((float)area.Right, (float)area.Top),
                new PointF((float)area.Right, (float)area.Bottom), new PointF((float)area.Left, (float)area.Bottom),
            },
        };
        coreSettings.MinPlateSize.Value = new SizeD(channelSettings.MinPlateWidth, channelSettings.MinPlateHeight);
        coreSettings.MaxPlateSize.Value = new SizeD(channelSettings.MaxPlateWidth, channelSettings.MaxPlateHeight);
        coreSettings.MinDecisionFrames.Value = channelSettings.MinDecisionFrames;
        coreSettings.MaxAllowedUnrecognizedChars.Value = channelSettings.UnrecognizedSymbolsMaxCount;
        coreSettings.MakeUnrecogDecisionByMotion.Value = channelSettings.MakeUnrecogDecisionByMotion;
        coreSettings.MinUnrecogDecisionFrames.Value = channelSettings.MinUnrecogDecisionFrames;
        coreSettings.BlockByPrevDecisionMode.Value = channelSettings.IsSupressIdenticalDecisionOfFirstPlate ? BlockByPrevDecisionMode.First : BlockByPrevDecisionMode.None;
        coreSettings.DecisionKeepTimeout.Value = TimeSpan.FromSeconds(channelSettings.SupressIdenticalDecisionTimeS);
        coreSettings.BlockDirectionDown.Value = channelSettings.IsEntranceDecisionSupressed;
        coreSettings.BlockDirectionUp.Value = channelSettings.IsExitDecisionSupressed;
        coreSettings.BlockDirectionUndefined.Value = channelSettings.IsUndefinedDirectionDecisionSupressed;
        coreSettings.MotionDetectMethod.Value = channelSettings.IsMotionDetectorEnabled ? MotionDetectMethod.VideoProcessing : MotionDetectMethod.External;
        coreSettings.Apply();
        foreach (var model in core.Settings.Models)
            model.IsEnabled = generalSettings.CheckedCountries.ContainsKey(model.Id);
    }
}
