extern alias zenrario;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigAcquiring.Retrival;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Z = zenrario::ServerHost;

namespace Backend.Tests.MainServer041
{
    /// <summary>
    /// The main server behind its licence check, which no test can pass (its dongle stand-ins refuse): in an application
    /// domain whose base is a server folder, the server's container is built by the app host with the server's module,
    /// and what InitializeServer and StartServer do once the licence is valid is done with the server's own services:
    /// the licence's parameters (ValidateLicense), the state of a started server, the configuration loaded, the channel analysers' factory on an archive, each
    /// channel added and started (RealTimeChannelsManager), the channels' event processors running, the server host's RTSP
    /// and ONVIF servers when its settings enable them, and the network session on the server's port.
    /// </summary>
    public sealed class LicensedServer : IDisposable
    {
        public LicensedServer(ServerFolder folder)
        {
            Folder = folder;
            folder.WriteConfig();
            File.Copy(typeof(LicensedServer).Assembly.Location, Path.Combine(folder.Path, Path.GetFileName(typeof(LicensedServer).Assembly.Location)), true);
            // The domain is never unloaded, its server stopped: Mono's unload of a domain whose sockets and threads are still
            // winding down (aborting them in native calls) crashes the test host now and then.
            var domain = AppDomain.CreateDomain("server041", null, new AppDomainSetup { ApplicationBase = folder.Path + Path.DirectorySeparatorChar });
            Server = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
            Server.Start(folder.Port);
        }

        public ServerFolder Folder { get; private set; }

        public Runner Server { get; private set; }

        public string ServerUrl => ServicesProvider.GetServerConfigUpdateServiceUrl("127.0.0.1", Folder.Port);

        public void Dispose()
        {
            // Not Server?.Stop(): that compiles to a non-virtual call, which Mono runs on the proxy in this domain.
            if (Server != null)
                Server.Stop();
            Server = null;
        }

        /// <summary>The server's side, in its own domain.</summary>
        public sealed class Runner : MarshalByRefObject
        {
            private zenrario::AuthorizedSession _session;
            private IRtChannelsController _channels;
            private zenrario::ChannelAnalysersController _analysers;
            private zenrario::ICommonConfigController _config;
            private IServiceLocator _locator;
            private zenrario::ServerEventsSink _gateway;
            private readonly Z _host = new Z();

            public void Start(int port)
            {
                var worker = ApplicationWorker.Create(new zenrario::ServerInstallationModule(), new ProductServerBuilder(_host, new Gardalor.Config.ConfigAcquiring.Retrival.ProductInfo("ZenraRio")), new ProductSubmodule[0]);
                var locator = _locator = worker.ServiceLocator;
                var config = _config = locator.Resolve<zenrario::ICommonConfigController>();
                config.LoadConfig();
                // As the server does once its licence holds: its settings (the gateway's port among them) for the processors.
                var settings = (ServerSettings)SerializationHelper.Deserialize(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "ServerSettings.cfg")));
                ServerContext.SetNewServerSettings(settings);
                locator.Resolve<zenrario::ConfigControllerKey>().LicenseParameters = new LicParams();
                var states = locator.Resolve<zenrario::ServerStatesManager>();
                states.SetAndSaveState(ServerStates.Started);
                var serverId = locator.Resolve<ServerConfigStorage>().TryGetServerId();
                ServerContext.Initialize(serverId, states);
                _channels = locator.Resolve<IRtChannelsController>();
                ServerContext.RtChannels = _channels;
                locator.Resolve<IArchiveEventsReader>();
                var archive = new zenrario::ArchiveManager(new ArchiveConfig(), false, new zenrario::ArchiveDriveContext(Path.GetTempPath()),
                    locator.Resolve<FrameDecodingService>(), config);
                archive.SetArchiveEnabled(zenrario::ArchiveManager.OwnChannelsVolumeId, true);
                _analysers = locator.Resolve<zenrario::ChannelAnalysersController>();
                var hub = locator.Resolve<zenrario::SecurityManager>().GetConfigHub(port);
                // As InitializeSingleServerConfig: a configuration saved for the server is applied to it (OnSingleServerConfigChanged).
                hub.SingleServerConfigChanged += saved => config.SetCommonConfig(saved.Config);
                _analysers.InitializeAnalysersFabric(archive, archive, hub);
                RealTimeCameraChannel.RunEventProcessorsThreads();
                foreach (var channel in config.CommonConfig.GetMyChannels(serverId))
                {
                    _channels.AddRtChannel(channel.Id);
                    _channels.StartRtChannel(channel.Id);
                }
                StartStreamingServers(locator, settings, serverId, port);
                _session = new zenrario::AuthorizedSession(port, 0, string.Empty, locator.Resolve<IAuthorizator>());
                if (!_session.Start())
                    throw new InvalidOperationException("The server's port " + port + " is taken");
            }

            /// <summary>
            /// As StartServer ends once the licence holds: the server's gateway started beside it (GetServerEventsSink,
            /// HasFeatureEnabled) and told of each new configuration (ConfigChangedProcessing); false when it could not start.
            /// </summary>
            public bool StartGateway()
            {
                _gateway = new zenrario::ArchiveEventsSink(ServerContext.ServerSettings.GetMachineGuids(), _locator.Resolve<zenrario::ArchiveStore>().GetProcessLister());
                _config.CommonConfigChanged += () => _gateway.RePopulateSenders(_config.CommonConfig);
                return _gateway.HasFeatureEnabled();
            }

            /// <summary>
            /// As InitializeServer does once the licence holds, on the server host itself: its RTSP server (StartSyncService) and
            /// its ONVIF server (StartWebServer), each when the settings enable it, with what Construct and the start give the host.
            /// </summary>
            private void StartStreamingServers(IServiceLocator locator, ServerSettings settings, Guid serverId, int port)
            {
                const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
                void Set(string field, object value) => typeof(Z).GetField(field, Private).SetValue(_host, value);
                Set("_serverSettings", settings);
                Set("port", port);
                Set("instanceId", serverId);
                Set("archiveStore", locator.Resolve<zenrario::ArchiveStore>());
                Set("_authorizator", locator.Resolve<IAuthorizator>());
                Set("_channelsConfigReader", locator.Resolve<IChannelsConfigReader>());
                Set("powerMonitor", locator.Resolve<FrameDecodingService>());
                Set("archiveWriter", locator.Resolve<zenrario::ArchiveWriter>());
                Set("rtChannelController", _channels);
                typeof(Z).GetMethod("StartSyncService", Private).Invoke(_host, null);
                typeof(Z).GetMethod("StartWebServer", Private).Invoke(_host, null);
            }

            /// <summary>The names of the events of the channel in the server's archive of events.</summary>
            public string[] ArchivedEvents(Guid channelId)
            {
                var archive = zenrario::ServerEventArchive.Instance;
                return archive == null ? new string[0]
                    : archive.Find(new[] { channelId }, Guid.Empty, c => true, null, null).Select(e => e.RawEvent.GetType().Name).ToArray();
            }

            /// <summary>Puts an event of the channel into the server's archive of events, where the channel's events go.</summary>
            public void ArchiveEvent(Guid channelId, RawEvent rawEvent) => zenrario::ServerEventArchive.Instance.Add(new CoreEvent(channelId, rawEvent, EventCategories.Info, null));

            /// <summary>The input of the channel's stand-in camera changes its level (StandInCameraService.SetInput).</summary>
            public void SetCameraInput(Guid channelId, int portId, bool level)
            {
                var camera = _channels.GetRealTimeCameraChannel(channelId).CameraService;
                camera.GetType().GetMethod("SetInput").Invoke(camera, new object[] { portId, level });
            }

            /// <summary>The running channel added and started again, as a start of a channel that the server holds already.</summary>
            public void AddAgain(Guid channelId)
            {
                _channels.AddRtChannel(channelId);
                _channels.StartRtChannel(channelId);
            }

            /// <summary>The running channel stopped and started again, as the server does when its channel is removed and added.</summary>
            public void StopAndStart(Guid channelId)
            {
                _channels.StopRtChannel(channelId);
                _channels.StartRtChannel(channelId);
            }

            /// <summary>The channel added as one that the server reserves (as StartChannels), then switched to reserve, stopped and switched again.</summary>
            public void StartReservedTwice(Guid channelId)
            {
                ((zenrario::RealTimeChannelsManager)_channels).AddRealTimeCameraChannel(channelId, zenrario::GardalorServer.ChannelInServerType.Reserved);
                _channels.StartRtChannel(channelId);
                StopAndStart(channelId);
            }

            /// <summary>As the server's stop (the analysers told to stop), then the channel removed and added: whether its new analyser analyses.</summary>
            public bool AnalysesWhenAddedAfterStop(Guid channelId)
            {
                _analysers.BeginStop();
                _analysers.StopProcessing();
                _channels.RemoveRtChannel(channelId);
                _channels.AddRtChannel(channelId);
                return zenrario::ChannelAnalyser2.All.Last(a => a.ChannelId == channelId).Settings.IsEnabled;
            }

            /// <summary>The analysts running on the channel (their type names).</summary>
            public string[] Analysts(Guid channelId) =>
                zenrario::ChannelAnalyser2.All.Where(a => a.ChannelId == channelId).SelectMany(a => a.Analysts).Select(a => a.GetType().Name).ToArray();

            /// <summary>The frames that the channel's analysts had.</summary>
            public long AnalysedFrames(Guid channelId) =>
                zenrario::ChannelAnalyser2.All.Where(a => a.ChannelId == channelId).Sum(a => a.StatusSnapshot.AnalysedFrames);

            /// <summary>The live streams that the server's clients (the gateway) take from it now.</summary>
            public int LiveStreamRequests() => StreamedRequestProcessor<ProxyServerStreamedRequest, FrameRef>.ActiveSRProcessors;

            public void Stop()
            {
                _session?.Stop();
                _gateway?.Dispose();
                // As the server's stop (ServerHost.Release): its RTSP and ONVIF servers go.
                var rtsp = (zenrario::EventBridge)typeof(Z).GetField("eventBridge", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_host);
                if (rtsp != null)
                    Z.DisposeOnvifServer(rtsp);
                _host.DisposeBase();
                // As the server's stop (ServerHost.Release): the analysers are told to stop before the channels go.
                _analysers?.BeginStop();
                _analysers?.StopProcessing();
                _channels?.RemoveAllRtChannels();
                // As the server's process end: the cameras of the live streams that its clients (the gateway) still take stop
                // too; a camera's grabber left running would be aborted by the domain's unload inside its native calls.
                var live = (System.Collections.Generic.Dictionary<Guid, RealTimeCameraChannel>)Type.GetType("ConfigStorage.RequestProcessors.ProxyServerLiveStreamedRequestProcessor, 027_ConfigStorage")
                    .GetField("ChannelsMap", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                lock (live)
                    foreach (var channel in live.Values)
                        channel.Dispose();
                RealTimeCameraChannel.StopEventProcessorsThreads();
            }
        }
    }
}
