using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AutoVPRSPlugin;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using PlateRecognition;
using PlateRecognition.Commands;
using PlateRecognition.Common;

/// <summary>
/// The base of the AutoMarshal Light analyst on 013's VideoAnalyst (missing from the repository, written from its
/// caller): it keeps what the host hands at Initialize, and passes the events that the analyst queues to the host
/// through GenerateEvent as they come. It serves the client's car commands from the car database that the general
/// settings name, and makes the scheduled plate reports of its channel from the archive.
/// </summary>
internal abstract class AnalystBase : VideoAnalyst, IScheduledReportGenerator
{
    private CarDatabaseProvider _carDatabase;
    private ScheduledReportGenerator _reports;

    protected AnalystBase()
    {
        EventQueue = new DataQueue<RawEvent>(100);
        EventQueue.SetNotifyData(null, _ => RaiseQueuedEvents(), false);
    }

    /// <summary>The events for the host; each is raised on the thread that queues it.</summary>
    protected DataQueue<RawEvent> EventQueue { get; }

    protected Guid ChannelId { get; private set; }

    protected IPluginAnalystToolSet ToolSet { get; private set; }

    protected PluginEnvironment Environment { get; private set; }

    public override void Initialize(Guid id, IPluginAnalystToolSet analystToolSet, PluginEnvironment pluginEnv)
    {
        ChannelId = id;
        ToolSet = analystToolSet;
        Environment = pluginEnv;
        var general = pluginEnv.pluginSettings.generalSettings as GeneralSettings ?? new GeneralSettings();
        _carDatabase = new CarDatabaseProvider(general, Path.Combine(EngineLibraryPaths.EngineConfigurationPath, "cars.fdb"));
    }

    /// <summary>The client's car commands; other commands are not this analyst's.</summary>
    public override object ProcessCommand(object cmdObj) => cmdObj is CarCommand command ? _carDatabase?.ProcessCommand(command) : null;

    public IScheduledReportCapability Capability { get; } = new PlateScheduledReportCapability();

    public Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token)
    {
        if (_reports == null)
            _reports = new ScheduledReportGenerator(ToolSet.ArchiveEventsReader, _carDatabase, ChannelId);
        return _reports.GenerateReportAsync(reportSettings, token);
    }

    /// <summary>Drops the events not yet raised, after a failed start.</summary>
    protected void Cleanup()
    {
        EventQueue.Clear();
    }

    public override void Dispose()
    {
        Cleanup();
        EventQueue.Dispose();
    }

    private void RaiseQueuedEvents()
    {
        foreach (var item in EventQueue.DequeueAll())
            GenerateEvent?.Invoke(item, false);
    }
}
