/*
 * Stores the server's configuration in three files, each behind its own CycledFileKeeper: the
 * common config, the server id as text in a hidden file, and the server settings. The readers log
 * and return null, or Guid.Empty for the id, when a keeper yields nothing. Settings go through
 * ModifyServerSettings before every save, and the last successful read is cached.
 */
using System;
using System.Security.Principal;
using Gardalor;
using Gardalor.Common;
using Gardalor.ConfigProviding;
using Gardalor.Util;
using Gardalor.Config.ConfigProviding;
using Gardalor.Config;

public class ServerConfigStorage : IService, IServerSettingsCache, ISingleServerConfigReader, IServerConfigWriter
{
    private readonly CycledFileKeeper<CommonConfig> _commonConfigKeeper;
    private readonly CycledFileKeeper<string> _serverIdKeeper;
    private readonly CycledFileKeeper<ServerSettings> _serverSettingsKeeper;

    /// <summary>
    /// Set only by a successful TryGetServerSettings; saves leave it alone, so it stays null until
    /// the first successful read.
    /// </summary>
    private ServerSettings _lastReadServerSettings;

    private readonly IMcLogger _logger = LoggerFactory.GetLogger("ConfigStorage_Server");

    public ServerConfigStorage()
    {
        _commonConfigKeeper = new CycledFileKeeper<CommonConfig>(ConfigPaths.GetCommonConfigPath(), _logger);
        _serverIdKeeper = new CycledFileKeeper<string>(ConfigPaths.GetServerIdPath(), _logger, isHidden: true);
        _serverSettingsKeeper = new CycledFileKeeper<ServerSettings>(ConfigPaths.GetServerSettingsPath(), _logger);

    }
    public SingleServerConfig TryGetSingleServerConfig()
    {
        CommonConfig config;
        if (_commonConfigKeeper.TryGetData(out config))
            return new SingleServerConfig(config);

        _logger.LogInfo($"{nameof(ServerConfigStorage)} не удалось прочитать файл конфигурации сервера");
        return null;
    }

    public Guid TryGetServerId()
    {
        string serverId;
        // If the stored text is not a GUID, the Guid constructor throws here instead of returning
        // Guid.Empty.
        if (_serverIdKeeper.TryGetData(out serverId))
            return new Guid(serverId);

        _logger.LogInfo($"{nameof(ServerConfigStorage)} не удалось прочитать идентификатор сервера");
        return Guid.Empty;
    }

    public ServerSettings TryGetServerSettings()
    {
        ServerSettings serverSettings;
        if (_serverSettingsKeeper.TryGetData(out serverSettings))
        {
            _lastReadServerSettings = serverSettings;

            return serverSettings;
        }

        _logger.LogInfo($"{nameof(ServerConfigStorage)} не удалось прочитать файл конфигурации сервера");
        return null;
    }

    /// <summary>
    /// Prefers the local server's port from the common config and reads the settings only when that
    /// file is unreadable. It falls back to 8080 when neither yields a port, for example when no
    /// file is readable.
    /// </summary>
    public int GetServerPort()
    {
        var singleServerConfig = TryGetSingleServerConfig();
        if (singleServerConfig == null)
        {
            var serverSettings = TryGetServerSettings();
            if (serverSettings == null)
                return 8080;
            return serverSettings.ServerPort;
        }

        // An unreadable id file gives Guid.Empty, which is then looked up like any other id.
        Guid localServerUId = TryGetServerId();
        var localServer = singleServerConfig.Config.GetServer(localServerUId);
        if (localServer == null)
            return 8080;
        return localServer.Port;
    }

    public void SaveSingleServerConfig(SingleServerConfig singleServerConfig)
    {
        _commonConfigKeeper.TrySaveData(singleServerConfig.Config);
    }

    public Guid GenerateServerId()
    {
        Guid serverId = Guid.NewGuid();
        _serverIdKeeper.TrySaveData(serverId.ToString());
        return serverId;
    }

    public void SaveServerSettings(ServerSettings serverSettings)
    {
        // Runs before the write so that every saved file carries the current edition and
        // run-as-system flag; the caller's instance is changed too.
        ModifyServerSettings(ref serverSettings);

        _serverSettingsKeeper.TrySaveData(serverSettings);
    }

    public ServerSettings GenerateNewServerSettings()
    {
        // Builds from the defaults and turns mobile push on. Saving through SaveServerSettings
        // also sets the edition and account flag, so the returned instance matches what was
        // written.
        var serverSettings = new ServerSettings(
            ServerSettingsDefaults.GetInstance().GetDefaultConfig().GetDefaultValue())
        {
            GatewaySettings =
            {
                IsMobilePushEnabled = true
            }
        };
        SaveServerSettings(serverSettings);

        return serverSettings;
    }

    private void ModifyServerSettings(ref ServerSettings serverSettings)
    {
        if (serverSettings.LtvGorizontEdition != LtvGorizontEditionCapabilities.GetCurrentServerEdition())
            serverSettings.LtvGorizontEdition = LtvGorizontEditionCapabilities.GetCurrentServerEdition();
            
        var ident = WindowsIdentity.GetCurrent();
        // The flag is true when the process is not running under the Windows SYSTEM account; it is
        // assigned only when it differs.
        if (serverSettings.IsServerRunNotAsSystem != !ident.IsSystem)
            serverSettings.IsServerRunNotAsSystem = !ident.IsSystem;
    }

    public ServerSettings GetCachedServerSettings()
    {
        return _lastReadServerSettings;
    }
}
