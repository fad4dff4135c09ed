using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Util;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ScheduledReports;
using PlateRecognition;
using PlateRecognition.Commands;
using PlateRecognition.Common;
using PlateRecognition.Server.Calvara.Engine;

/// <summary>
/// The base of the Calvara analyst on 013's VideoAnalyst (missing from the repository, written from its caller):
/// the channel's settings from the host, the lock that keeps analysts from entering the engine together, the
/// handlers of new plates (the analyst itself, which raises a plate event for each), the engine's HASP licence
/// check, and the release of native resources when the analyst is collected undisposed. It serves the client's
/// car commands from the car database that the general settings name, and makes the scheduled plate reports of its
/// channel from the archive.
/// </summary>
internal abstract class PlateAnalystBase : VideoAnalyst, IPlateHandler, IScheduledReportGenerator
{
    private Guid _channelId;
    private IPluginAnalystToolSet _toolSet;
    private CarDatabaseProvider _carDatabase;
    private ScheduledReportGenerator _reports;

    public static readonly object LockObjects = new object();

    protected List<IPlateHandler> _listPlateHandlers;

    protected PlateAnalystBase()
    {
        _listPlateHandlers = new List<IPlateHandler> { this };
    }

    ~PlateAnalystBase()
    {
        DisposeNativeResources();
    }

    protected ChannelSettings ChannelSettings { get; set; }

    /// <summary>False once the licence check found no HASP key.</summary>
    public bool IsLicensed { get; private set; } = true;

    public override void Initialize(Guid id, IPluginAnalystToolSet analystToolSet, PluginEnvironment pluginEnv)
    {
        _channelId = id;
        _toolSet = analystToolSet;
        ChannelSettings = pluginEnv.pluginSettings.channelSpecificSettings as ChannelSettings ?? ChannelSettings;
        var general = pluginEnv.pluginSettings.generalSettings as GeneralSettings ?? new GeneralSettings();
        _carDatabase = new CarDatabaseProvider(general, Path.Combine(EngineLibraryPaths.EngineConfigurationPath, "cars.fdb"));
    }

    /// <summary>The client's car commands; other commands are not this analyst's.</summary>
    public override object ProcessCommand(object cmdObj) => cmdObj is CarCommand command ? _carDatabase?.ProcessCommand(command) : null;

    public IScheduledReportCapability Capability { get; } = new PlateScheduledReportCapability();

    public Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token)
    {
        if (_reports == null)
            _reports = new ScheduledReportGenerator(_toolSet.ArchiveEventsReader, _carDatabase, _channelId);
        return _reports.GenerateReportAsync(reportSettings, token);
    }

    public override void Dispose()
    {
    }

    protected abstract void DisposeNativeResources();

    /// <summary>The engine runs under a HASP key of one of its vendors; without one the analyst is not licensed.</summary>
    protected void CheckLicense()
    {
        IsLicensed = HaspKey.IsPresent(PluginConstants.AaotbVendorCode) || HaspKey.IsPresent(PluginConstants.EoawtVendorCode);
        if (!IsLicensed)
            PlateRecognitionCommon.Logger.LogError("Автономера Complete. HASP key of the recognition engine not found.");
    }

    /// <summary>A plate event in fractions of the frame; the direction is 1 along the channel's direction, -1 against it, 0 when not told.</summary>
    void IPlateHandler.OnPlate(PlateResult plate, FrameData frame)
    {
        int direction = 0;
        var settings = ChannelSettings;
        if (settings != null && settings.PluginUseDirection && plate.Direction != VodiMotiondir.VodiK_UNK_MDIR && plate.Direction != VodiMotiondir.VodiK_NULL_MDIR)
            direction = plate.Direction == settings.PluginMotionDirection ? 1 : -1;
        var time = plate.Timestamp > 0 ? new DateTime(plate.Timestamp * 10, DateTimeKind.Utc) : frame.Timestamp;
        GenerateEvent?.Invoke(new AutoVPRSPlugin.PlateRecognizedEvent(plate.Number, plate.Format, time,
            (double)plate.X1 / frame.Width, (double)plate.Y1 / frame.Height, (double)plate.X2 / frame.Width, (double)plate.Y2 / frame.Height,
            0, plate.Probability, direction), false);
    }
}
