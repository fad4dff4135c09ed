using ClientLib.ClientServer;
using Gardalor;

/// <summary>
/// The config storage as its request processors reach it: the configuration to read (ConfigProvider,
/// ConfigStorageReader), to write (ConfigSaver, ConfigStorageWriter) and the check of the requests' credentials.
/// </summary>
internal class ClientInfoSettings : IService
{
    public ClientInfoSettings(IConfigSource configSource, IConfigWriter configWriter)
    {
        ConfigProvider = configSource;
        ConfigStorageReader = configSource;
        ConfigSaver = configWriter;
        ConfigStorageWriter = configWriter;
        AuthInfoChecker = new AuthInfoChecker(configSource);
    }

    public IConfigSource ConfigProvider { get; private set; }

    public IConfigSource ConfigStorageReader { get; private set; }

    public IConfigWriter ConfigSaver { get; private set; }

    public IConfigWriter ConfigStorageWriter { get; private set; }

    public AuthInfoChecker AuthInfoChecker { get; private set; }
}

/// <summary>
/// What the server provides to the config storage's processors: its own configuration and id
/// (SingleServerConfigReader), the storage's configuration (ConfigProvider, with the configurations cut for each
/// user), the configuration as the clients see it (ClientDataProvider) and where the storage is (RedirectService).
/// </summary>
internal class ServerProvidingService : IService
{
    /// <summary>The users' configurations (IConfigSession) are taken from the services when first asked for: they need this service themselves.</summary>
    public ServerProvidingService(Gardalor.ConfigProviding.ISingleServerConfigReader singleServerConfigReader, IConfigSource configSource, IServiceLocator services,
        ConfigStorage.StorageProviding.RedirectService redirectService)
    {
        SingleServerConfigReader = singleServerConfigReader;
        RedirectService = redirectService;
        ConfigProvider = new StorageConfigProvider(configSource, () => services.Resolve<IConfigSession>());
        ClientDataProvider = configSource;
    }

    public Gardalor.ConfigProviding.ISingleServerConfigReader SingleServerConfigReader { get; private set; }

    public StorageConfigProvider ConfigProvider { get; private set; }

    public IConfigSource ClientDataProvider { get; private set; }

    /// <summary>Where the system's storage is, and the storage requests handed on to it.</summary>
    public ConfigStorage.StorageProviding.RedirectService RedirectService { get; private set; }
}

/// <summary>The storage's configuration, whole or as one user receives it.</summary>
internal class StorageConfigProvider
{
    private readonly IConfigSource _configSource;
    private readonly System.Func<IConfigSession> _configSession;

    public StorageConfigProvider(IConfigSource configSource, System.Func<IConfigSession> configSession)
    {
        _configSource = configSource;
        _configSession = configSession;
    }

    public Gardalor.Config.CommonConfig GetConfig()
    {
        return _configSource.GetConfig();
    }

    public Gardalor.Config.CommonConfig TryGetConfigForUser(AuthInfo authInfo, string serverUrl, bool isImportantRequest)
    {
        return _configSession().TryGetConfigForUser(authInfo, serverUrl, isImportantRequest);
    }
}
