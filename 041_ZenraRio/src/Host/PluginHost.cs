using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Frozen.ConfigStorage;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Localization;

/// <summary>
/// The server's plug-in host (IPluginHost): it loads the plug-in assemblies of its folder (Plugins beside the server),
/// creates each plug-in (IPlugin, public or not) once and initializes it with itself, and keeps what each registers:
/// device types and their streams (the device registry that the channels take their cameras from), analysts (by
/// their type's GUID, which the channels' AttachedAnalysts name), motion detectors, trackers, indexators, events,
/// event processors (created on the channels that attach them), actions and the client-side types. A plug-in whose
/// assembly is a client one (it references WPF or the client libraries) is kept apart and not initialized: the server
/// and client halves of a feature share its Guid.
/// </summary>
public class PluginHost : IPluginHost, IPluginAppInfo, IMcLogMgr, IJsonConverter
{
    public const string PluginsFolderName = "Plugins";

    private static readonly object InstanceSync = new object();
    private static PluginHost _instance;

    private readonly IMcLogger _logger = global::Logger.CreateLogger("Plugins");
    private readonly PluginPushChannel _pushChannel = new PluginPushChannel();

    public PluginHost()
    {
        // The program's one registry of device types (CameraServiceFactory), which the config storage's checks read too.
        Registry = CameraServiceFactory.GetInstance();
        RealTimeCameraChannel.EventProcessorFactory = CreateEventProcessor;
    }

    /// <summary>The server's plug-in host; made, and its folder's plug-ins loaded, on first use.</summary>
    public static PluginHost GetInstance()
    {
        lock (InstanceSync)
        {
            if (_instance == null)
            {
                _instance = new PluginHost();
                _instance.LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginsFolderName));
            }
            return _instance;
        }
    }

    #region What the plug-ins registered

    /// <summary>The device types, their streams and the analysts.</summary>
    public DeviceRegistry Registry { get; private set; }

    /// <summary>The server's (and common) plug-ins, in the order they were loaded.</summary>
    public List<IPlugin> Plugins { get; } = new List<IPlugin>();

    public Dictionary<Guid, Type> MotionDetectors { get; } = new Dictionary<Guid, Type>();

    public List<Type> Trackers { get; } = new List<Type>();

    public List<Type> Indexators { get; } = new List<Type>();

    public List<Type> Indexes { get; } = new List<Type>();

    public Dictionary<Guid, Type> EventProcessors { get; } = new Dictionary<Guid, Type>();

    public Dictionary<Guid, Type> ExternalEvents { get; } = new Dictionary<Guid, Type>();

    public Dictionary<Guid, Type> ExternalActions { get; } = new Dictionary<Guid, Type>();

    public Dictionary<Type, List<Guid>> RtVisualizers { get; } = new Dictionary<Type, List<Guid>>();

    public Dictionary<Type, List<Guid>> MenuItems { get; } = new Dictionary<Type, List<Guid>>();

    public Dictionary<Type, List<Guid>> SearchProviders { get; } = new Dictionary<Type, List<Guid>>();

    public List<Type> InputControllerServices { get; } = new List<Type>();

    public List<Type> CameraFieldOfViewPictureProviders { get; } = new List<Type>();

    public Dictionary<Guid, Type> AnalystClients { get; } = new Dictionary<Guid, Type>();

    #endregion

    /// <summary>The plug-ins' data service and the push subsystem, as the server hands them on.</summary>
    public PluginPushChannel GetPushChannel() => _pushChannel;

    #region Loading

    /// <summary>Loads every assembly of the folder (and its sub-folders); one that fails is logged and the others load.</summary>
    public void LoadPlugins(string folder)
    {
        if (!Directory.Exists(folder))
        {
            _logger.LogInfo("No plug-in folder " + folder);
            return;
        }
        foreach (var file in Directory.GetFiles(folder, "*.dll", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            try
            {
                LoadPlugins(Assembly.LoadFrom(file));
            }
            catch (Exception e)
            {
                _logger.LogException(e, "Plug-in assembly " + file + " did not load");
            }
        }
    }

    /// <summary>
    /// Creates and initializes each plug-in class of the assembly, server, common or client (what a client half registers
    /// is recorded); one whose class or registrations need what does not load here (WPF under Mono) is logged.
    /// </summary>
    public void LoadPlugins(Assembly assembly)
    {
        foreach (var type in GetLoadableTypes(assembly))
        {
            if (type.IsAbstract || type.IsInterface || !IsPlugin(type))
                continue;
            try
            {
                var plugin = (IPlugin)Activator.CreateInstance(type, true);
                if (Plugins.Any(p => p.GetType() == type))
                    continue;
                Plugins.Add(plugin);
                plugin.Initialize(this);
                _logger.LogInfo("Plug-in " + plugin.Name + " (" + plugin.Id + ") from " + assembly.GetName().Name);
            }
            catch (Exception e)
            {
                _logger.LogException(e, "Plug-in " + type.FullName + " did not start");
            }
        }
        // The events that the assembly defines, in the server's catalog of events (which the processors that name events read).
        foreach (var type in GetLoadableTypes(assembly).Where(t => !t.IsAbstract && typeof(RawEvent).IsAssignableFrom(t)))
        {
            var name = (EventLocalizedName)Attribute.GetCustomAttribute(type, typeof(EventLocalizedName));
            AnalyticsRegistry.GetEventCatalog().EventDescriptions[type.GUID] = new EventDescription { GUID = type.GUID, GUIName = name == null ? type.Name : LocalizationManager.Instance.Translate(name.Value) };
        }
    }

    /// <summary>Whether the type implements IPlugin; a type whose interfaces cannot load (WPF under Mono) is none.</summary>
    private static bool IsPlugin(Type type)
    {
        try
        {
            return type.GetInterfaces().Contains(typeof(IPlugin));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>The assembly's types; where some cannot load (their WPF or client dependencies), the rest.</summary>
    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null);
        }
    }

    /// <summary>The registered event processor of a plug-in id, made for a channel; null when none is registered.</summary>
    public EventProcessor CreateEventProcessor(Guid pluginId)
    {
        Type type;
        lock (EventProcessors)
        {
            if (!EventProcessors.TryGetValue(pluginId, out type))
                return null;
        }
        return (EventProcessor)Activator.CreateInstance(type, true);
    }

    #endregion

    #region IPluginHost

    public IMcLogMgr GetLogManager() => this;

    public IJsonConverter GetJsonConverter() => this;

    public IMcLogMgr GetCamerasLogManager() => this;

    public ILocalizationManager GetLocalizationManager() => LocalizationManager.Instance;

    public IPluginHostFactory CreatePluginHostFabric() => new ServerPluginHostFactory(_pushChannel);

    public IPluginAppInfo GetAppInfo() => this;

    public void RegisterDevType(DevType_RegInfo regInfo)
    {
        Registry.DevTypes[regInfo.DeviceTypeGuid] = regInfo;
        if (regInfo.DeviceAlternativeGuids != null)
            foreach (var id in regInfo.DeviceAlternativeGuids)
                Registry.DevTypes[id] = regInfo;
    }

    public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo)
    {
        Dictionary<VideoStreamFormats, MediaStream_RegInfo> streams;
        if (!Registry.RtfrReferences.TryGetValue(regInfo.DeviceTypeGuid, out streams))
            Registry.RtfrReferences[regInfo.DeviceTypeGuid] = streams = new Dictionary<VideoStreamFormats, MediaStream_RegInfo>();
        streams[regInfo.StreamFormat] = regInfo;
    }

    public void RegisterMotionDetector(Type mdType) => MotionDetectors[mdType.GUID] = mdType;

    public void RegisterRTVisualizer(Type visualizerType, List<Guid> requiredPluginIDs) => RtVisualizers[visualizerType] = requiredPluginIDs ?? new List<Guid>();

    public void RegisterIndexator(Type indexatorType) => Indexators.Add(indexatorType);

    public void RegisterIndex(Type indexType) => Indexes.Add(indexType);

    public void RegisterTracker(Type trackerType) => Trackers.Add(trackerType);

    public void RegisterAnalyst(Type analystType) => Registry.Analysts[analystType.GUID] = new AnalystRegInfo(analystType);

    public void RegisterEventProcessor(Type eventProcessorType)
    {
        lock (EventProcessors)
            EventProcessors[eventProcessorType.GUID] = eventProcessorType;
    }

    public void RegisterExternalEvent(Type eventType) => ExternalEvents[eventType.GUID] = eventType;

    public void RegisterExternalAction(Type actionType) => ExternalActions[actionType.GUID] = actionType;

    public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs) => MenuItems[menuItemType] = requiredPluginIDs ?? new List<Guid>();

    public void RegisterInputControllerService(Type serviceType) => InputControllerServices.Add(serviceType);

    public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins) => SearchProviders[searchProviderType] = reqPlugins ?? new List<Guid>();

    public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType) => CameraFieldOfViewPictureProviders.Add(cameraFovPictureProviderType);

    public void RegisterAnalystClient(Type analystClient) => AnalystClients[analystClient.GUID] = analystClient;

    #endregion

    #region IPluginAppInfo

    public string BrandName => "CallevelGorizont";

    public string AppPath => AppDomain.CurrentDomain.BaseDirectory;

    public string AppName => "ZenraRio";

    public string CommonApplicationConfigPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizontConfig");

    public string ClientPlansImagesPath => Path.Combine(CommonApplicationConfigPath, "Plans");

    #endregion

    #region IMcLogMgr (the plug-ins' loggers under the program's log)

    public void LogInfo(string info) => _logger.LogInfo(info);

    public void LogException(Exception e, string info) => _logger.LogException(e, info);

    public void LogError(string info) => _logger.LogError(info);

    public void LogDebug(string info) => _logger.LogDebug(info);

    public void LogDebugException(string info) => _logger.LogDebug(info);

    public void LogDebugException(Exception e, string info) => _logger.LogException(e, info);

    public void CreateLogger(string name, string pattern) => global::Logger.CreateLogger(name);

    public void CreateLogger(string name) => global::Logger.CreateLogger(name);

    public IMcLogger GetLogger(string name) => global::Logger.CreateLogger(name);

    #endregion

    #region IJsonConverter

    public T DeserializeObj<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);

    public string SerializeObj(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj);

    #endregion
}

/// <summary>What the plug-ins reach of the server's configuration data and push subsystem.</summary>
public class PluginPushChannel
{
    public IPluginConfigDataService ConfigDataService { get; private set; }

    public PushSubsystem PushSubsystem { get; private set; }

    public void Initialize(IPluginConfigDataService configDataService, PushSubsystem pushSubsystem)
    {
        ConfigDataService = configDataService;
        PushSubsystem = pushSubsystem;
    }
}

/// <summary>
/// What an analysis plug-in tells its settings in the configurator (SettingsHost.GetAdditionalInfoFromServer): the
/// GetAdditionalInfo of an analyst of that plug-in made for the request (the request names no channel).
/// </summary>
[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
public class AdditionalPluginInfoRequestProcessor : SingleObjectRequestProcessor<AdditionalPluginInfoRequest, object>
{
    protected override object ProcessAndGetResult(AdditionalPluginInfoRequest request)
    {
        AnalystRegInfo info;
        if (!SecurityContextFactory.GetDeviceRegistry().Analysts.TryGetValue(request.PluginId, out info))
            throw new InvalidOperationException("No analyst " + request.PluginId + " is registered");
        using (var analyst = (VideoAnalyst)Activator.CreateInstance(info.AnalystType, true))
            return analyst.GetAdditionalInfo();
    }
}
