using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigStorage.Common;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;

/// <summary>
/// The config storage (ЕХК) of the main server: the system's configuration in the server's config file (read by
/// ConfigGetter, written through IServerConfigWriter), each save checked against the stored revision, given a new
/// one, backed up where the gateway reads it (ConfigStorage/ConfigStorageBackup/BackupConfig.CmnConf) and handed to the
/// users' configurations (IConfigSession) and to the monitoring cloud (MonitoringReporter). Beside it
/// the storage keeps, in its folder (CommonPaths.ConfigStorageDir), the servers' own configuration blobs, the
/// video-wall layout, and in memory what each server last reported of its clients.
/// </summary>
internal class ConfigStorageService : IConfigSource, IConfigWriter, IConfigStorageService, IService
{
    private static readonly object Sync = new object();
    private static readonly IMcLogger StorageLogger = Log.StorageLog;

    private readonly ConfigGetter _configGetter;
    private readonly ISingleServerConfigReader _reader;
    private readonly IServerConfigWriter _writer;
    private readonly CycledFileKeeper<CommonConfig> _backupKeeper;
    private readonly CycledFileKeeper<VideowallConfig> _videowallKeeper;
    private readonly Dictionary<Guid, string> _clientsInfoByServer = new Dictionary<Guid, string>();
    private readonly Dictionary<Guid, DateTime> _lastConnectionByServer = new Dictionary<Guid, DateTime>();
    private readonly Dictionary<string, string> _serverOfUser = new Dictionary<string, string>();
    private readonly IServiceLocator _services;

    /// <summary>The users' configurations (IConfigSession) are taken from the services when a save hands them on: they read this storage themselves.</summary>
    public ConfigStorageService(ConfigGetter configGetter, ISingleServerConfigReader reader, IServerConfigWriter writer, IServiceLocator services)
    {
        _configGetter = configGetter;
        _services = services;
        _reader = reader;
        _writer = writer;
        _backupKeeper = new CycledFileKeeper<CommonConfig>(BackupConfigPath, StorageLogger);
        _videowallKeeper = new CycledFileKeeper<VideowallConfig>(Path.Combine(CommonPaths.ConfigStorageDir, "Videowall.cfg"), StorageLogger);
    }

    /// <summary>Where the storage's backup of the configuration is (the gateway reads it there).</summary>
    public static string BackupConfigPath
    {
        get { return Path.Combine(Path.Combine(CommonPaths.ConfigStorageDir, "ConfigStorageBackup"), "BackupConfig.CmnConf"); }
    }

    private static string ServerConfigBytesPath(string key)
    {
        return Path.Combine(Path.Combine(CommonPaths.ConfigStorageDir, "ServersConfigs"), key + ".cfg");
    }

    public CommonConfig GetConfig()
    {
        return _configGetter.GetConfigFromFile();
    }

    public CommonConfig GetConfigFromFile()
    {
        return _configGetter.GetConfigFromFile();
    }

    /// <summary>The storage is active on this server while the server keeps a configuration.</summary>
    public StorageStatus GetStorageStatus()
    {
        return _reader.TryGetSingleServerConfig() != null ? new StorageStatus(true, false) : StorageStatus.NonActive;
    }

    public TimedServersConnectionsInfo GetTimedServersConnectionsInfo()
    {
        lock (Sync)
            return new TimedServersConnectionsInfo(DateTime.UtcNow, new Dictionary<Guid, DateTime>(_lastConnectionByServer));
    }

    public byte[] GetServerConfigBytes(Guid serverId)
    {
        var path = ServerConfigBytesPath(serverId.ToString());
        lock (Sync)
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    public List<Guid> FilterServerIds(List<Guid> serverIds)
    {
        var config = GetConfig();
        return serverIds.Where(config.HasServer).ToList();
    }

    public CommonConfigInfo GetCommonConfigInfo()
    {
        var config = GetConfig();
        return new CommonConfigInfo(config.RevId, config.PrevRevId, config.TimeStamp);
    }

    public VideowallConfig GetVideowallConfig()
    {
        VideowallConfig videowallConfig;
        return _videowallKeeper.TryGetData(out videowallConfig) ? videowallConfig : new VideowallConfig();
    }

    public ServerAttachmentStatus GetServerAttachmentStatus(Guid serverId)
    {
        return GetConfig().HasServer(serverId) ? ServerAttachmentStatus.Attached : ServerAttachmentStatus.NotAttached;
    }

    public DateTimeLabel GetLastModifiedLabel()
    {
        return new DateTimeLabel(GetConfig().TimeStamp);
    }

    public SystemRemoteClientsInfo GetRemoteClientsInfo()
    {
        lock (Sync)
            return new SystemRemoteClientsInfo(new Dictionary<Guid, string>(_clientsInfoByServer));
    }

    public byte[] GetRawConfigData()
    {
        return SerializationHelper.Serialize(GetConfig());
    }

    /// <summary>The whole configuration for the super user; for a user, the servers and channels that its group may configure.</summary>
    public CommonConfig GetConfigForConfigure(AuthInfo authInfo)
    {
        var config = GetConfig();
        if (config.CheckSuperUser(authInfo))
            return config;
        var user = config.GetAuthorizedUser(authInfo);
        if (user == null)
            throw new ConfigStorageAuthException("Wrong login or password");
        return config.CutConfigForUserGroup(user);
    }

    /// <summary>
    /// Stores the configuration when it was edited from the stored revision (else ConfigStorageConfigurationSaveException:
    /// someone saved in between); it gets a new revision and time, is backed up and handed to the server's store
    /// (IServerConfigWriter: the running server applies it).
    /// </summary>
    public void SaveConfig(CommonConfig newConfig)
    {
        lock (Sync)
        {
            var stored = _reader.TryGetSingleServerConfig();
            if (stored != null && stored.Config != null && stored.Config.RevId != newConfig.RevId)
                throw new ConfigStorageConfigurationSaveException("The configuration was changed since it was read");
            newConfig.PrevRevId = newConfig.RevId;
            newConfig.RevId = Guid.NewGuid();
            newConfig.TimeStamp = DateTime.UtcNow;
            // The backup first: the server that the writer hands the configuration to tells its gateway, which reads the backup.
            MakeBackup(newConfig);
            _writer.SaveSingleServerConfig(new SingleServerConfig(newConfig));
            var sessions = _services.TryResolve(typeof(IConfigSession)) as IConfigSession;
            if (sessions != null)
                sessions.ApplyConfigBytes(ConfigZipper.GetZippedConfig(newConfig));
            var monitoring = _services.TryResolve(typeof(MonitoringReporter)) as MonitoringReporter;
            if (monitoring != null)
                monitoring.PushMonitoringInfo(newConfig);
            StorageLogger.LogInfo("Configuration saved, revision " + newConfig.RevId);
        }
    }

    public void MakeBackup(CommonConfig newConfig)
    {
        _backupKeeper.TrySaveData(newConfig);
    }

    public void SaveServerLicense(LicParams param, Guid serverId)
    {
        ChangeServer(serverId, server => server.LicParams = param);
    }

    /// <summary>
    /// Adds the servers, channels (under the root object, with their bindings), groups and users of another system that
    /// this one lacks; a server of that system that is in this one already refuses it (ConfigStorageServerAlreadyExistsException).
    /// </summary>
    public void AttachSystemAndSaveConfig(CommonConfig attachableConfig, User executingUser)
    {
        lock (Sync)
        {
            var config = GetConfig();
            var present = attachableConfig.Servers.FirstOrDefault(s => config.HasServer(s.Id));
            if (present != null)
                throw new ConfigStorageServerAlreadyExistsException("The server " + present.Name + " (" + present.Id + ") is in the system already");
            foreach (var server in attachableConfig.Servers.Where(s => !config.HasServer(s.Id)))
                config.Servers.Add(server);
            foreach (var group in attachableConfig.UserGroups.Where(g => config.UserGroups.All(own => own.Id != g.Id)))
                config.UserGroups.Add(group);
            foreach (var user in attachableConfig.Users.Where(u => config.Users.All(own => own.Id != u.Id)))
                config.Users.Add(user);
            foreach (var channel in attachableConfig.ChannelsConfig.SecChannels.Where(c => config.ChannelsConfig.GetChannel(c.Id) == null))
            {
                config.ChannelsConfig.AddChannel(config.ChannelsConfig.RootSecObject, channel);
                ChannelBindings bindings;
                if (attachableConfig.ChannelsBindings.TryGetValue(channel.Id, out bindings))
                    config.ChannelsBindings[channel.Id] = bindings;
            }
            SaveConfig(config);
            StorageLogger.LogInfo("System " + attachableConfig.Id + " attached by " + (executingUser == null ? "(unknown)" : executingUser.Name));
        }
    }

    public void DeleteServerConfig(Guid serverId)
    {
        var path = ServerConfigBytesPath(serverId.ToString());
        lock (Sync)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }

    /// <summary>Starts the system's configuration anew: no servers, channels, users or groups; the super user stays.</summary>
    public void ResetConfig()
    {
        lock (Sync)
        {
            var old = GetConfig();
            var config = new CommonConfig { Name = old.Name, SuperUser = old.SuperUser, SuperPass = old.SuperPass, RevId = old.RevId };
            SaveConfig(config);
        }
    }

    /// <summary>The server takes the storage's configuration again: what it kept of its own is dropped.</summary>
    public void ReattachServer(Guid serverId)
    {
        DeleteServerConfig(serverId);
    }

    public void SetServerAddress(Guid serverId, string address)
    {
        ChangeServer(serverId, server => server.Ip = address);
    }

    public void SetServerPort(Guid serverId, int port)
    {
        ChangeServer(serverId, server => server.Port = port);
    }

    public void SetServerName(string name, Guid serverId)
    {
        ChangeServer(serverId, server => server.Name = name);
    }

    public void SaveServerConfigBytes(byte[] configBytes, Guid serverId)
    {
        StoreConfigBytes(serverId.ToString(), configBytes);
    }

    public void StoreConfigBytes(string key, byte[] configBytes)
    {
        var path = ServerConfigBytesPath(key);
        lock (Sync)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, configBytes);
        }
    }

    public void SaveVideowallConfig(VideowallConfig videowallConfig)
    {
        _videowallKeeper.TrySaveData(videowallConfig);
    }

    public void ApplyVideowallConfig(VideowallConfig videowallConfig)
    {
        SaveVideowallConfig(videowallConfig);
    }

    /// <summary>Remembers the server that the user works through.</summary>
    public void AssignUserToServer(AuthInfo authInfo, string serverUrl)
    {
        lock (Sync)
            _serverOfUser[authInfo.UserName] = serverUrl;
    }

    /// <summary>A server's report of its connected clients; it also counts as the server reaching the storage.</summary>
    public void SaveClientsInfoToStorage(string jsonInfo, Guid serverId)
    {
        lock (Sync)
        {
            _clientsInfoByServer[serverId] = jsonInfo;
            _lastConnectionByServer[serverId] = DateTime.UtcNow;
        }
    }

    private void ChangeServer(Guid serverId, Action<SecServer> change)
    {
        lock (Sync)
        {
            var config = GetConfig();
            var server = config.GetServer(serverId);
            if (server == null)
                throw new ConfigStorageException("The configuration has no server " + serverId);
            change(server);
            SaveConfig(config);
        }
    }
}
