using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Action_;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Localization;

/// <summary>
/// The client's plug-in host: loads the plug-in assemblies of a folder, hands each IPlugin this
/// host and keeps what the plug-ins register, for the client's windows to read.
/// The client sets the services (log managers, JSON converter, host factory, application info)
/// before it calls <see cref="LoadPlugins(string)"/>.
/// </summary>
public class PluginManager : IPluginHost
{
    private static readonly PluginManager _instance = new PluginManager();

    /// <summary>The server's own actions (the ServerAction types of the core library) are offered beside the plug-ins' ones.</summary>
    public PluginManager()
    {
        foreach (var type in GetLoadableTypes(typeof(ServerAction).Assembly))
        {
            if (!type.IsAbstract && typeof(ServerAction).IsAssignableFrom(type))
                RegisterExternalAction(type);
        }
    }

    /// <summary>The client's one plug-in host.</summary>
    public static PluginManager Instance
    {
        get { return _instance; }
    }

    /// <summary>The same host as <see cref="Instance"/>.</summary>
    public static PluginManager Current
    {
        get { return _instance; }
    }

    /// <summary>The same host as <see cref="Instance"/>.</summary>
    public static PluginManager GetInstance()
    {
        return _instance;
    }

    /// <summary>Where the client keeps its plug-ins: the "Plugins" folder beside the program.</summary>
    public static string DefaultPluginsDirectory
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"); }
    }

    public IMcLogMgr LogManager { get; set; }
    public IMcLogMgr CamerasLogManager { get; set; }
    public IJsonConverter JsonConverter { get; set; }
    public IPluginHostFactory HostFactory { get; set; }
    public IPluginAppInfo AppInfo { get; set; }

    /// <summary>The client's tool set that its viewers hand the plug-ins' visualisers (set by the client at start).</summary>
    public IPluginClientToolSet ClientToolSet { get; set; }

    /// <summary>The loaded plug-ins by their id.</summary>
    public Dictionary<Guid, IPlugin> Plugins { get; } = new Dictionary<Guid, IPlugin>();

    /// <summary>Device types by their Guid and by each of their alternative Guids.</summary>
    public Dictionary<Guid, DevType_RegInfo> DeviceTypes { get; } = new Dictionary<Guid, DevType_RegInfo>();
    public List<MediaStream_RegInfo> MediaStreams { get; } = new List<MediaStream_RegInfo>();

    public Dictionary<Guid, PluginDefinition> AvailableMotionDetectPlugins { get; } = new Dictionary<Guid, PluginDefinition>();
    public Dictionary<Guid, PluginDefinition> AvailableAnalystPlugins { get; } = new Dictionary<Guid, PluginDefinition>();
    /// <summary>The client parts of analysts (their settings editors), by the analyst's id.</summary>
    public Dictionary<Guid, PluginDefinition> AvailableClientPlugins { get; } = new Dictionary<Guid, PluginDefinition>();

    public List<Type> Indexators { get; } = new List<Type>();
    public List<Type> Indexes { get; } = new List<Type>();
    public List<Type> Trackers { get; } = new List<Type>();
    public List<Type> EventProcessors { get; } = new List<Type>();
    public List<Type> InputControllerServices { get; } = new List<Type>();
    public List<Type> CameraFieldOfViewPictureProviders { get; } = new List<Type>();

    /// <summary>Visualizer, menu item and search provider types, each with the plug-ins it needs.</summary>
    public Dictionary<Type, List<Guid>> RtVisualizers { get; } = new Dictionary<Type, List<Guid>>();
    public Dictionary<Type, List<Guid>> MenuItems { get; } = new Dictionary<Type, List<Guid>>();
    public Dictionary<Type, List<Guid>> SearchProviders { get; } = new Dictionary<Type, List<Guid>>();

    public Dictionary<Guid, EventDescription> EventDescriptions { get; } = new Dictionary<Guid, EventDescription>();
    /// <summary>Actions that run on the server, and those that run on the client.</summary>
    public Dictionary<Guid, ActionDescription> ServerActionTypes { get; } = new Dictionary<Guid, ActionDescription>();
    public Dictionary<Guid, ActionDescription> ClientActionTypes { get; } = new Dictionary<Guid, ActionDescription>();

    /// <summary>
    /// Loads every assembly of the folder and initializes the plug-ins in it. An assembly that
    /// fails to load, or a plug-in that fails to start, is logged and the others still load.
    /// </summary>
    public void LoadPlugins(string directory)
    {
        if (!Directory.Exists(directory))
            return;
        foreach (var file in Directory.GetFiles(directory, "*.dll", SearchOption.AllDirectories))
        {
            try
            {
                LoadPlugins(Assembly.LoadFrom(file));
            }
            catch (Exception e)
            {
                LogManager?.LogException(e, "Failed to load plugin assembly " + file);
            }
        }
    }

    /// <summary>Creates each IPlugin class of the assembly once and calls its Initialize with this host.</summary>
    public void LoadPlugins(Assembly assembly)
    {
        foreach (var type in GetLoadableTypes(assembly))
        {
            if (type.IsAbstract || type.IsInterface || !typeof(IPlugin).IsAssignableFrom(type))
                continue;
            try
            {
                var plugin = (IPlugin)Activator.CreateInstance(type, true);
                if (Plugins.ContainsKey(plugin.Id))
                    continue;
                Plugins.Add(plugin.Id, plugin);
                plugin.Initialize(this);
            }
            catch (Exception e)
            {
                LogManager?.LogException(e, "Failed to initialize plugin " + type.FullName);
            }
        }
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            // Types whose dependencies are missing come back null; the rest can still be used.
            return e.Types.Where(t => t != null);
        }
    }

    #region IPluginHost

    public IMcLogMgr GetLogManager() { return LogManager; }
    public IJsonConverter GetJsonConverter() { return JsonConverter; }
    public IMcLogMgr GetCamerasLogManager() { return CamerasLogManager; }
    public ILocalizationManager GetLocalizationManager() { return LocalizationManager.Instance; }
    public IPluginHostFactory CreatePluginHostFabric() { return HostFactory; }
    public IPluginAppInfo GetAppInfo() { return AppInfo; }

    public void RegisterDevType(DevType_RegInfo regInfo)
    {
        DeviceTypes[regInfo.DeviceTypeGuid] = regInfo;
        if (regInfo.DeviceAlternativeGuids != null)
            foreach (var id in regInfo.DeviceAlternativeGuids)
                DeviceTypes[id] = regInfo;
    }

    public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo) { MediaStreams.Add(regInfo); }

    public void RegisterMotionDetector(Type mdType) { AvailableMotionDetectPlugins[mdType.GUID] = new PluginDefinition(mdType); }
    public void RegisterRTVisualizer(Type visualizerType, List<Guid> requiredPluginIDs) { RtVisualizers[visualizerType] = requiredPluginIDs ?? new List<Guid>(); }
    public void RegisterIndexator(Type indexatorType) { Indexators.Add(indexatorType); }
    public void RegisterIndex(Type indexType) { Indexes.Add(indexType); }
    public void RegisterTracker(Type trackerType) { Trackers.Add(trackerType); }
    public void RegisterAnalyst(Type analystType) { AvailableAnalystPlugins[analystType.GUID] = new PluginDefinition(analystType); }
    public void RegisterEventProcessor(Type eventProcessorType) { EventProcessors.Add(eventProcessorType); }

    public void RegisterExternalEvent(Type eventType)
    {
        EventDescriptions[eventType.GUID] = new EventDescription
        {
            GUID = eventType.GUID,
            GUIName = GetEventName(eventType),
            NotUseInScenarios = eventType.GetCustomAttribute<EventNotUseInScenarios>() != null,
            ActionsByDefault = eventType.GetCustomAttributes<EventActionByDefault>().ToList(),
            FieldsDescription = Gardalor.Scenario.EventFieldDescription.DescribeFields(eventType, LocalizationManager.Instance)
        };
    }

    public void RegisterExternalAction(Type actionType)
    {
        var nameAttribute = actionType.GetCustomAttribute<ActionGUIName>();
        string name = nameAttribute == null ? actionType.Name
            : nameAttribute is ActionGUILocalizedName ? LocalizationManager.Instance.Translate(nameAttribute.Value)
            : nameAttribute.Value;
        var description = new ActionDescription
        {
            ActionType = actionType,
            GUIName = name,
            IsUsedInScenarios = actionType.GetCustomAttribute<ActionNotUsedInScenarios>() == null,
            NeedsEventArgument = actionType.GetCustomAttribute<ActionNeedsEventArgument>() != null
        };
        var target = actionType.GetCustomAttribute<ActionTargetHost>();
        if (target != null && target.Target == ActionTarget.Client)
            ClientActionTypes[actionType.GUID] = description;
        else
            ServerActionTypes[actionType.GUID] = description;
    }

    public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs) { MenuItems[menuItemType] = requiredPluginIDs ?? new List<Guid>(); }
    public void RegisterInputControllerService(Type serviceType) { InputControllerServices.Add(serviceType); }
    public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins) { SearchProviders[searchProviderType] = reqPlugins ?? new List<Guid>(); }
    public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType) { CameraFieldOfViewPictureProviders.Add(cameraFovPictureProviderType); }
    public void RegisterAnalystClient(Type analystClient) { AvailableClientPlugins[analystClient.GUID] = new PluginDefinition(analystClient); }

    #endregion

    /// <summary>
    /// The name shown for an event: a localized key (EventLocalizedName, EventLocalizedNameGUI) is
    /// translated, a plain EventNameGUI is shown as it is; events with neither are not shown.
    /// </summary>
    private static string GetEventName(Type eventType)
    {
        var localized = eventType.GetCustomAttribute<EventLocalizedName>();
        if (localized != null)
            return LocalizationManager.Instance.Translate(localized.Value);
        var name = eventType.GetCustomAttribute<EventNameGUI>();
        if (name == null)
            return null;
        return name is EventLocalizedNameGUI ? LocalizationManager.Instance.Translate(name.Value) : name.Value;
    }
}
