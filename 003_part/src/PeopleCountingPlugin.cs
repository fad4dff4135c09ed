/*
 * Runs a people-counting analyst on the tracker base. When the applied channel settings call for
 * the flow counter, it builds a PeopleCountingEngine on a state store over the archive events
 * reader and passes each frame to it. The engine's count and cluster-size callbacks are forwarded
 * as the CountChanged and ClusterSizeChanged events, and configurator-mode FPS reports go out
 * through FpsReported, which the settings window subscribes to. Stopping halts the controller,
 * then detaches every engine handler before disposing the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Archiving;
using Gardalor.ScheduledReports;
using Alrelin.IntDet;

[Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
[PluginHasSettings]
[PluginGUILocalizedName("Tracker.Plugins.PCCountingInternalPluginName")]
public partial class PeopleCountingPlugin : TrackerAnalystBase, IScheduledReportGenerator
{
	/// <summary>
	/// Null until OnSettingsApplied creates it for a channel that needs the flow counter, and null
	/// again after ReleaseEngine; every use except Zone and SubscribeEngineEvents checks for null.
	/// </summary>
	private PeopleCountingEngine _flowPcSmart;
	private IArchiveEventsReader _archiveEventsReader;
	/// <summary>
	/// Created in Initialize and marked inactive there when flow settings are loaded from file, in
	/// which case OnStopped does not stop it.
	/// </summary>
	private PeopleCountingController _configFilesService;
	private PeopleCountingFlowSettings _flowSettings;
	private ScheduledReportGenerator _reportGenerator;

	public event ClusterSizeChangedHandler ClusterSizeChanged;
	public event CountChangedHandler CountChanged;
	public event FpsReportedHandler FpsReported;

	protected IArchiveEventsReader ArchiveEventsReader => _archiveEventsReader;

	public bool HasSettingsControl => true;

	protected override Gardalor.PluginSettings CloneSettings(Gardalor.PluginSettings settings)
	{
		var commSettings = base.CloneSettings(settings);

		var chSettings = (ChannelSettings)commSettings.channelSpecificSettings;

		//Генерим единственный для данного типа алерт при открытии серверных настроек.
		//Действие повторяется каждый раз при открытии окна - пользователь не сможет удалить из
		//обязательные экземпляры.
		if (chSettings.Alerts == null || chSettings.Alerts.Count != 1)
		{
			// A null list, or one holding zero or several alerts (say two), is replaced by exactly
			// one PeopleCounting alert, dropping the others.
			chSettings.Alerts = new List<AlertSettings>
			{
				new AlertSettings(AlertType.PeopleCounting),
			};
		}

		return commSettings;
	}

	/// <summary>
	/// Calls into the engine directly, so the engine must already exist; ReleaseEngine later
	/// removes these same handlers.
	/// </summary>
	public void SubscribeEngineEvents()
	{
		_flowPcSmart.AddClusterSizeHandler(new ClusterSizeCallback(OnClusterSizeChanged));
		_flowPcSmart.AddCountHandler(OnCountChanged);
	}

	public PeopleCountingZone Zone
	{
		get
		{
			return _flowPcSmart.GetZone();
		}
		set
		{
			_flowPcSmart.SetZone(value);
		}
	}

	/// <summary>
	/// Builds a state store the same way OnSettingsApplied does, but takes the delays from
	/// GetAnalysis() instead of CurrentAnalysis.
	/// </summary>
	protected object CreateState()
	{
		PeopleCountingAnalystStateStore storer = new PeopleCountingAnalystStateStore();
		storer.Init(ArchiveEventsReader);
		storer.ComputeDelays(GetAnalysis());
		return storer;
	}

	protected override TrackerType GetTrackerType()
	{
		return TrackerType.PeopleCounter;
	}

	protected override void OnSettingsApplied(bool onEvent)
	{
		// If onEvent is false and an engine already exists, that engine is kept; with onEvent true
		// a new engine is assigned each time.
		if (ChannelSettings.NeedFlowPeopleCounter(_channelSettings) && (onEvent || IsEngineMissing()))
		{
			var stater = new PeopleCountingAnalystStateStore();
			stater.Init(_archiveEventsReader);
			stater.ComputeDelays(CurrentAnalysis);

			_flowPcSmart = new PeopleCountingEngine(_channelSettings, stater, IsConfiguratorMode());
			// Only GenerateEvent is attached here; the count and cluster-size callbacks come from
			// SubscribeEngineEvents.
			_flowPcSmart.GenerateEvent += GenerateEvent;
		}
	}

	protected bool IsEngineMissing()
	{
		return _flowPcSmart == null;
	}

	protected override void OnStopped()
	{
		base.OnStopped();
		if (_configFilesService != null && _configFilesService.IsActive)
			_configFilesService.Stop();
		ReleaseEngine();
	}

	protected void ReleaseEngine()
	{
		// A second call does nothing because the field is nulled once the engine is disposed, and
		// later frames and commands then see no engine.
		if (_flowPcSmart != null)
		{
			_flowPcSmart.GenerateEvent -= GenerateEvent;
			_flowPcSmart.RemoveCountHandler(OnCountChanged);
			// A new delegate over the same target and method compares equal, so this removes the
			// one added in SubscribeEngineEvents.
			_flowPcSmart.RemoveClusterSizeHandler(new ClusterSizeCallback(OnClusterSizeChanged));
			_flowPcSmart.Dispose();
			_flowPcSmart = null;
		}
	}

	protected override void ProcessFrameWithFps(ImageData image, BackgroundImage background, double fps)
	{
		// Frames are skipped while there is no engine, or while the engine needs a background that
		// has not arrived yet.
		if (_flowPcSmart == null)
			return;
		if (_flowPcSmart.RequiresBackground() && background == null)
			return;

		// Outside configurator mode the FPS state is sent as an event; in configurator mode it is
		// raised through FpsReported for the settings window.
		if (!IsConfiguratorMode())
		{
			var fpsEvent = new PeopleCountingCriticalFpsEvent(IsFrameRateLow(), fps);
			GenerateEvent(fpsEvent, false);
			if (_flowPcSmart.ShouldReattachEvents())
				_flowPcSmart.GenerateEvent += GenerateEvent;
		}
		else
		{
			FpsReported?.Invoke(IsFrameRateLow(), fps);
		}

		_flowPcSmart.ProcessFrame(image, background);
	}

	public bool SupportsPreview => true;

	public override void Initialize(Guid guid, IPluginAnalystToolSet toolSet, PluginEnvironment environment)
	{
		// Set before base.Initialize, so the reader is already in place if that call leads to
		// OnSettingsApplied, which hands it to the state store.
		_archiveEventsReader = toolSet.ArchiveEventsReader;
		base.Initialize(guid, toolSet, environment);
		_reportGenerator = new ScheduledReportGenerator(_archiveEventsReader, guid);
		try
		{
			_configFilesService = new PeopleCountingController(toolSet.ConfigReader, _archiveEventsReader, _channelSettings, guid);
			// Flow settings are read from the file only when the file exists and an engine is
			// already present.
			if (File.Exists(PeopleCountingFlowSettings.FilePath) && _flowPcSmart != null)
			{
				_configFilesService.IsActive = false;
				_flowSettings = PeopleCountingFlowSettings.Instance(toolSet.ConfigReader, _channelSettings);
				_flowPcSmart.ApplyFlowSettings(_flowSettings);
			}
		}
		catch (Exception ex)
		{
			// A failure while creating the controller or loading flow settings is logged and not
			// rethrown, so base initialization and the report generator stay in place.
			Logger.LogError(ex, "Ошибка при инициализации модуля подсчета посетителей");
		}
	}

	public override object ProcessCommand(object command)
	{
		var cmd = command as Command;
		if (cmd == null)
			return null;

		// The base gets the command first; only when it returns null does the engine, if present,
		// handle it.
		var result = base.ProcessCommand(command);
		if (result != null)
			return result;
		if (_flowPcSmart != null)
			return _flowPcSmart.HandleCommand(command);
		return null;
	}

	public void OnClusterSizeChanged(Size clusterSize)
	{
		ClusterSizeChanged?.Invoke(clusterSize);
	}

	public void OnCountChanged(int inCount, int outCount)
	{
		CountChanged?.Invoke(inCount, outCount);
	}

	public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token)
	{
		return await _reportGenerator.GenerateReportAsync(reportSettings, token);
	}

	/// <summary>
	/// Each read returns a new capability object.
	/// </summary>
	public IScheduledReportCapability Capability => new PeopleCountingReportCapability();

	public delegate void ClusterSizeChangedHandler(Size clusterSize);

	public delegate void CountChangedHandler(int inCount, int outCount);

	public delegate void FpsReportedHandler(bool warning, double fps);
}
