using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using Localization;

namespace Backend.Tests.PlateRecognition048
{
    /// <summary>
    /// What the server's plug-in host does with a plate plug-in, for the tests: initializes its IPlugin with this
    /// host (logger, application folders), keeps the analyst types it registers, creates an analyst of the registered
    /// type on a channel with the tool set (archive reader) and collects the events it raises.
    /// </summary>
    internal sealed class PlateTestHost : IPluginHost, IPluginAppInfo, IMcLogMgr, IMcLogger
    {
        public readonly List<Type> Analysts = new List<Type>();
        public readonly List<string> Log = new List<string>();
        public readonly List<RawEvent> Raised = new List<RawEvent>();
        public readonly TestArchive Archive = new TestArchive();

        public PlateTestHost(string appPath)
        {
            AppPath = appPath;
        }

        public IPlugin Load(string assemblyName)
        {
            var type = Assembly.Load(assemblyName).GetTypes().Single(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            var plugin = (IPlugin)Activator.CreateInstance(type, true);
            plugin.Initialize(this);
            return plugin;
        }

        public VideoAnalyst CreateAnalyst(Guid channelId, PluginSettings settings)
        {
            var analyst = (VideoAnalyst)Activator.CreateInstance(Analysts.Single(), true);
            analyst.GenerateEvent = (e, alarm) => { lock (Raised) Raised.Add(e); };
            analyst.Initialize(channelId, new ToolSet(Archive), new PluginEnvironment { pluginSettings = settings });
            return analyst;
        }

        public void RegisterAnalyst(Type analystType) => Analysts.Add(analystType);
        public IPluginAppInfo GetAppInfo() => this;
        public IMcLogMgr GetLogManager() => this;
        public IMcLogMgr GetCamerasLogManager() => this;
        public IJsonConverter GetJsonConverter() => null;
        public ILocalizationManager GetLocalizationManager() => LocalizationManager.Instance;
        public IPluginHostFactory CreatePluginHostFabric() => null;
        public void RegisterDevType(DevType_RegInfo regInfo) { }
        public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo) { }
        public void RegisterMotionDetector(Type mdType) { }
        public void RegisterRTVisualizer(Type visualizerType, List<Guid> requiredPluginIDs) { }
        public void RegisterIndexator(Type indexatorType) { }
        public void RegisterIndex(Type indexType) { }
        public void RegisterTracker(Type trackerType) { }
        public void RegisterEventProcessor(Type eventProcessorType) { }
        public void RegisterExternalEvent(Type eventType) { }
        public void RegisterExternalAction(Type actionType) { }
        public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs) { }
        public void RegisterInputControllerService(Type serviceType) { }
        public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins) { }
        public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType) { }
        public void RegisterAnalystClient(Type analystClient) { }

        public string BrandName => "Test";
        public string AppPath { get; }
        public string AppName => "Test";
        public string CommonApplicationConfigPath => AppPath;
        public string ClientPlansImagesPath => AppPath;

        public void CreateLogger(string name, string pattern) { }
        public void CreateLogger(string name) { }
        public IMcLogger GetLogger(string name) => this;
        public string Name => "test";
        private void Add(string line) { lock (Log) Log.Add(line); }
        public void LogInfo(string info) => Add(info);
        public void LogError(string info) => Add(info);
        public void LogException(Exception e, string info) => Add(info + ": " + e);
        public void LogDebug(string info) => Add(info);
        public void LogDebugException(Exception ex, string info) => Add(info + ": " + ex);
        public void LogDebugException(string info) => Add(info);
        public void LogInfoException(Exception ex, string info) => Add(info + ": " + ex);

        private sealed class ToolSet : IPluginAnalystToolSet
        {
            public ToolSet(IArchiveEventsReader archive) { ArchiveEventsReader = archive; }
            public IPluginsConfigReader ConfigReader => null;
            public IArchiveEventsReader ArchiveEventsReader { get; }
            public IImageResizer ImageResizer => null;
            public IImageCreator ImageCreator => null;
        }
    }

    /// <summary>An archive of the events and channels that a test puts in it.</summary>
    internal sealed class TestArchive : IArchiveEventsReader
    {
        public readonly List<RawChannelInfo> Channels = new List<RawChannelInfo>();
        public readonly List<IArchiveEvent> Events = new List<IArchiveEvent>();

        /// <summary>The frame that every frame search finds (none when null).</summary>
        public ImageData Frame;

        public void Add(Guid channelId, RawEvent rawEvent) => Events.Add(new ArchiveEvent(channelId, rawEvent));

        public List<EventTypeInfo> GetEventTypes(bool? onlyUnifiedLogEvents, bool isOnlyWithGuiName) => new List<EventTypeInfo>();
        public List<RawChannelInfo> GetChannels(Guid? filteredPlugin) => Channels.ToList();
        /// <summary>The events of the type in the period; the query options (the archive database's own filters) are not applied.</summary>
        public FindSpecialEventsResult FindSpecialEvents(SpecialEventsSearchParams p) => new FindSpecialEventsResult
        {
            Events = Events.Where(e => e.RawEvent.GetType().GUID == p.SelectedEventTypeId
                && (p.StartTime == null || e.RawEvent.EventTime >= p.StartTime) && (p.FinishTime == null || e.RawEvent.EventTime < p.FinishTime))
                .Skip(p.Offset).Take(p.Limit).ToArray(),
        };

        public bool FindVideoFrameNearest(Guid srcId, DateTime time, out int width, out int height, out int stride, out int format, out byte[] bytes,
            out DateTime? frameTime, ArchiveFrameSearchDirection dir = ArchiveFrameSearchDirection.Near)
        {
            width = Frame?.Width ?? 0;
            height = Frame?.Height ?? 0;
            stride = Frame?.Stride ?? 0;
            format = Frame?.BitsPerPixel ?? 0;
            bytes = Frame?.Data;
            frameTime = Frame?.Timestamp;
            return Frame != null;
        }
        public Task<FindUnifiedLogEventsResult> FindUnifiedLogEventsAsync(UnifiedLogEventsSearchParams searchParams) => throw new NotSupportedException();
        public void Dispose() { }

        private sealed class ArchiveEvent : IArchiveEvent
        {
            public ArchiveEvent(Guid channelId, RawEvent rawEvent)
            {
                ChannelId = channelId;
                RawEvent = rawEvent;
            }

            public EventCategories EventCategory => default(EventCategories);
            public Guid ChannelId { get; }
            public RawEvent RawEvent { get; }
            public int Compare(object x, object y) => 0;
            public int CompareTo(object obj) => 0;
        }
    }
}
