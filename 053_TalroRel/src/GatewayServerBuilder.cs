/*
 * Drives the gateway process. Construct resolves services and records the single instance, and Run
 * must follow it because it uses what Construct resolved. Run reads settings from the command
 * line, loads the server settings and common config, opens the info channel and starts the network
 * server. It then lowers process priority, starts the archive info service and claims a named
 * mutex. SetNewCommonConfig later swaps in a reloaded config under a lock, disconnecting clients
 * whose channel changed. Release disposes what Run created.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.ConfigProviding;
using Gardalor.RtInfoProviding;
using Gardalor.Util;
using TalroRel.Utils;

namespace TalroRel
{
    public class GatewayServerBuilder : ServerBuilder
    {
        private readonly object _configChangedLock = new object();
        /// <summary>
        /// Seeded from the tick count and read only under its own lock, because Random is not
        /// thread-safe.
        /// </summary>
        private readonly Random _rnd = new Random(Environment.TickCount);
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private Guid _serverId;
        private NetworkServer _networkServer;
        private IMcLogger _appLogger;
        private Mutex _appMutex;
        private int _cpuUsageLimit;
        private ServerSettings _serverSettings;
        private CommonConfig _config;
        private IArchiveInfoService _archiveInfoService;
        private ISingleServerConfigReader _serverConfigReader;
        private IAuthorizator _authorizator;
        private GatewayRtChannelProvider _rtChannelProvider;
        private IProductRequestProcessorsLocator _requestProcessorsLocator;
        private static GatewayServerBuilder _instance;
        private IPlatformServicesProvider _platformServicesProvider;

        /// <summary>
        /// Returns false until Construct has stored the instance.
        /// </summary>
        internal static bool TryGatewayServerBuilder(out GatewayServerBuilder gatewayServerBuilder)
        {
            gatewayServerBuilder = _instance;
            return _instance != null;
        }

        public void Construct(IServiceLocator serviceLocator)
        {
            _instance = this;
            ServerForChannelResolverHolder.SetServerForChannelResolver(serviceLocator.Resolve<IServerForChannelResolver>());
            // The resolved reader is discarded; only the resolution itself happens here.
            serviceLocator.Resolve<IChannelsConfigReader>();
            _authorizator = serviceLocator.Resolve<IAuthorizator>();
            _serverConfigReader = serviceLocator.Resolve<ISingleServerConfigReader>();
            _archiveInfoService = serviceLocator.Resolve<IArchiveInfoService>();
            _rtChannelProvider = serviceLocator.Resolve<GatewayRtChannelProvider>();
            _requestProcessorsLocator = serviceLocator.Resolve<IProductRequestProcessorsLocator>();
            _platformServicesProvider = serviceLocator.Resolve<IPlatformServicesProvider>();
            _appLogger = Logger.MCLogger();
        }

        private CommonConfig DownloadCommonConfigFromStorage()
        {
            return BackupConfigGetter.TryGetBackupLocalConfig();
        }

        /// <summary>
        /// Missing command-line settings end the application with exit code 1 before anything
        /// starts.
        /// </summary>
        public void Run(IAppTerminator appTerminator)
        {
            var cmp = CommandLineArgs.Create();
            Settings = cmp.Settings;
            if (Settings == null)
            {
                Logger.MCLogger().LogError("Не указаны настройки в коммандной строке.");
                appTerminator.TerminateApplication(1);
                return;
            }
            // The server id must be set before Config is assigned below, so that the setter
            // rewrites this server's IP.
            _serverId = cmp.ServerId;
            _networkServer = new NetworkServer(Settings.Port, "Mobile Gateway", _authorizator)
            {
                RequestHandler = new RequestProcessorBasedHandler(_requestProcessorsLocator),
                ServicesProvider = ServicesProvider.Instance
            };
            // Failing to load either the server settings or the common config is fatal and is
            // rethrown as a GardalorException.
            try
            {
                _serverSettings = _serverConfigReader.TryGetServerSettings();
                Config = DownloadCommonConfigFromStorage();
            }
            catch (Exception)
            {
                Logger.MCLogger().LogError("Error loading config.");
                Console.WriteLine("Error loading config.");
                throw new GardalorException("Невозможно запустить приложение, т.к. не смогли получить конфигурацию системы.");
            }
            // A socket failure while opening the info channel is only logged, and startup
            // continues.
            if (_serverSettings != null)
            {
                try
                {
                    InitializeInfoChannel();
                }
                catch (SocketException exception)
                {
                    Logger.MCLogger().LogException(exception, "Не удалось установить инфоканал к серверу");
                }
            }

            // This first usage query appears to prime the resource counters, since the result is
            // discarded.
            ResourceUsageHolder.Instance.GetGroupUsage(_platformServicesProvider.PerformanceCountersHandler.GetProcessInfo());

            _appLogger.LogInfo("Started networkServer...");
            Console.WriteLine("Started networkServer...");
            if (Settings.Port > 0)
            {
                _platformServicesProvider.TcpRangesService.CheckRestictionsByOccupiedPort(Settings.Port,
                    "GATEWAY_PORT");
            }
            try
            {
                // A false result from Start is only logged, and the rest of startup still runs.
                if (!_networkServer.Start())
                {
                    Logger.MCLogger().LogError("Не удаётся стартовать сетевой сервер.");
                }
                else
                {
                    var msg = $"Network server started, port {Settings.Port}";
                    _appLogger.LogInfo(msg);
                    Console.WriteLine(msg);
                }
            }
            catch (Exception exception)
            {
                Logger.MCLogger().LogException(exception, string.Empty);
                appTerminator.TerminateApplication(1);
            }
            try
            {
                // Idle priority is what the comment in LimitCpuUsage relies on to keep CPU load
                // down.
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Idle;
            }
            catch (Exception exception)
            {
                Logger.MCLogger().LogException(exception, "Не удалось установить приоритет");
            }
            // A missing limit becomes 0, which turns CPU limiting off.
            _cpuUsageLimit = Settings.CpuUsageLimit ?? default(int);
            IArchiveInfoRequestCreator archiveInfoRequestCreator =
                new ServerAppArchiveInfoRequestCreator(_serverConfigReader);
            _archiveInfoService.Start(_serverId, () => null, archiveInfoRequestCreator);
            try
            {
                bool createdNew;
                // An already existing named mutex means createdNew is false, which throws and
                // terminates the application with code 1.
                _appMutex = new Mutex(true, Utils.Resources.TalroRelMutex, out createdNew);
                if (!createdNew)
                {
                    throw new Exception("Не удалось создать мютекс");
                }
            }
            catch (Exception exception)
            {
                Logger.MCLogger().LogException(exception, string.Empty);
                appTerminator.TerminateApplication(1);
            }
        }

        /// <summary>
        /// Blocks the caller in 5 to 19 ms sleeps for as long as the reported process CPU usage
        /// stays above the limit. It returns true when at least one sleep happened.
        /// </summary>
        public bool LimitCpuUsage()
        {
            if (_cpuUsageLimit == 0 || _cpuUsageLimit == 100)
            {
                //Нет смысла ограничивать загрузку ЦПУ, она и без того ограничивается ProcPriority.Idle
                return false;
            }
            var limited = false;
            var processInfo = _platformServicesProvider.PerformanceCountersHandler.GetProcessInfo();
            while (processInfo.PerformanceCounters.ProcessCpuUsage > _cpuUsageLimit)
            {
                limited = true;
                int randomTimeout;
                lock (_rnd)
                {
                    // Next(0, 15) yields 0 to 14, which spreads the waits of concurrent callers.
                    randomTimeout = _rnd.Next(0, 15);
                }
                Thread.Sleep(5 + randomTimeout);
            }
            return limited;
        }

        public bool Authenticate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposes the archive info service, the network server and the mutex in that order, then
        /// cancels the token source.
        /// </summary>
        public void Release()
        {
            _archiveInfoService.Dispose();
            if (_networkServer != null)
            {
                _networkServer.Dispose();
            }

            if (_appMutex != null)
            {
                _appMutex.Dispose();
            }

            _cancellationTokenSource.Cancel();
        }

        public CommonConfig Config
        {
            get { return _config; }
            // Whenever this server's id is known, the setter rewrites its IP in the new config to
            // localhost.
            private set
            {
                _config = value;
                if (_serverId != Guid.Empty && _config != null)
                {
                    //Клиенты подключаются к шлюзу по локалхосту
                    _config.GetServer(_serverId).Ip = "127.0.0.1";
                }
            }
        }

        internal string GetServerUrl()
        {
            var ip = "127.0.0.1";
            var port = 8080;
            if (_serverId != Guid.Empty)
            {
                var server = _config.GetServer(_serverId);
                if (server != null)
                {
                    ip = server.Ip;
                    port = server.Port;
                }
            }
            return ServicesProvider.GetServerConfigUpdateServiceUrl(ip, port);
        }

        public bool IsReservedModeActivated
        {
            get { throw new NotImplementedException(); }
        }

        public GatewaySettings Settings { get; set; }

        public IArchiveEventsReader GetArchiveEventsReader()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Compares two objects by serializing both and checking the bytes. For example, [1,2] and
        /// [1,3] have the same length but differ at index 1, giving false. Serialization errors are
        /// logged and rethrown.
        /// </summary>
        private static bool IsObjectTheSame(object first, object second)
        {
            try
            {
                var firstBytes = SerializationHelper.TrySerialize(first);
                var secondBytes = SerializationHelper.TrySerialize(second);

                if (firstBytes.Length != secondBytes.Length)
                {
                    return false;
                }

                return !firstBytes.Where((t, i) => (t != secondBytes[i])).Any();
            }
            catch (Exception exception)
            {
                Logger.MCLogger().LogException(exception, "Ошибка при сравнении объектов. sdh42543lj");
                throw;
            }
        }

        /// <summary>
        /// Downloads outside the lock, so a slow fetch doesn't block other config work. It then
        /// applies one of three cases under the lock: the new config is missing, there is no
        /// current config, or the two must be compared channel by channel.
        /// </summary>
        public void SetNewCommonConfig()
        {
            CommonConfig newCommonConfig;
            try
            {
                newCommonConfig = DownloadCommonConfigFromStorage();
            }
            catch (ConfigProviderException exception)
            {
                Logger.MCLogger().LogException(exception, "Ошибка при обновлении общей конфигурации.");
                throw;
            }
            lock (_configChangedLock)
            {
                _appLogger.LogInfo("Начало применения новой конфигурации...");
                // The same Id and RevId means nothing changed, and application stops here.
                if (Config != null && newCommonConfig != null
                    && Config.Id == newCommonConfig.Id && Config.RevId == newCommonConfig.RevId)
                {
                    _appLogger.LogInfo("Отмена применения конфигурации.");
                    return;
                }
                // Without a config, every client served by a raw request processor is disconnected
                // and the config is cleared.
                if (newCommonConfig == null)
                {
                    foreach (var client in NetworkServer.NetworkConnectedClients.Values)
                    {
                        if (client.GetRequestHandler() is RawRequestProcessor)
                        {
                            client.DisconnectAndDispose();
                        }
                    }
                    Config = null;
                }
                else if (Config == null)
                {
                    Config = newCommonConfig;
                }
                else
                {
                    //отключает клиентов у которых сменился сервер или канал, и удаляет rtChannel 
                    foreach (
                        var oldSecChan in
                            Config.ChannelsConfig.SecChannels.Where(x => _rtChannelProvider.IsRealTimeCameraChannelExist(x.Id)))
                    {
                        var correspondingNewSecChannel = newCommonConfig.ChannelsConfig.SecChannels.
                            FirstOrDefault(x => (x.Id == oldSecChan.Id));
                        if (correspondingNewSecChannel == null || (!IsObjectTheSame(oldSecChan, correspondingNewSecChannel)))
                        {
                            foreach (var client in NetworkServer.NetworkConnectedClients.Values)
                            {
                                var aH = client.GetRequestHandler() as RawRequestProcessor;
                                if (aH != null && aH.GetCurrentChannelId() == oldSecChan.Id)
                                {
                                    aH.DisconnectAndDispose();
                                    client.DisconnectAndDispose();
                                }
                            }
                            _rtChannelProvider.RemoveRtChannelsById(oldSecChan.Id);
                        }
                    }
                    // The info channel is rebuilt only in this branch, after the old-and-new
                    // comparison.
                    Config = newCommonConfig;
                    InitializeInfoChannel();
                }
                _appLogger.LogInfo("Конфигурация применена.");
            }
        }

        /// <summary>
        /// Connects to this server's port on localhost using the config's super-user credentials,
        /// and needs a non-null Config.
        /// </summary>
        private void InitializeInfoChannel()
        {
            var serverPort = Config.GetServer(_serverId).Port;
            InfoChannelsHolder.Initialize("127.0.0.1", serverPort, Config);
            var authInfo = new AuthInfo { UserName = Config.SuperUser, Password = Config.SuperPass };
            InfoChannelsHolder.EstablishInfoChannels(Config, authInfo);
        }
    }
}
