/*
 * Brings a server host up in single-server mode and starts its session and services.
 * InitializeSingleServerConfig runs first and sets three things that StartServer reads later: the
 * port, the instance id and credentialStore. It also subscribes the handlers in this class to
 * config, availability and channel add/remove events. StartServer creates and starts the
 * authorized session, can start push channel recording, starts services and then writes the port
 * to a file. isLicenseValid makes session setup run once; later calls only redo the final steps.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using Gardalor;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using ServerLib;

public partial class ServerHost : AnalyserBase, IServerLifecycle, IChannelHost, IErrorReporter
{
	private void InitializeSingleServerConfig(SecurityManager securityManager)
	{
		LogDriveInfo();
		// A command-line port other than -1 wins over the configured one. If the result is 0 it
		// falls back to 8080, so with no command-line port and a configured 0 the port is 8080.
		port = GetCommandLineServerPort(commandLineArgs) != -1 ? GetCommandLineServerPort(commandLineArgs) : GetConfiguredServerPort(_singleServerConfigReader);
		if (port == 0)
		{
			port = 8080;
		}
		instanceId = GetServerId(_singleServerConfigReader);
		// When the reader gives an empty id, an id derived from the event logger is used and the
		// fallback is traced.
		if (instanceId == Guid.Empty)
		{
			instanceId = GetServerSettingsCopy(eventLogger);
			((IMcLogger)logger2).Trace("Single server id is not set! Default local id:" + instanceId);
		}
		// The store is resolved for the port chosen above. Each subscription below routes one kind
		// of event from it to a handler in this class.
		credentialStore = GetChannelByIndex(securityManager, port);
		AddSingleServerConfigListener(credentialStore, OnSingleServerConfigChanged);
		SubscribeAvailabilityChanged(credentialStore, OnAvailabilityChanged);
		SubscribeChannelAdded(credentialStore, OnChannelStartRequested);
		SubscribeChannelRemoved(credentialStore, OnChannelStopRequested);
		// Both a missing single-server config and one with a null Config take the null trace
		// branch.
		CommonConfig commonConfig = GetSingleServerConfig(_singleServerConfigReader)?.Config;
		if (commonConfig != null)
		{
			((IMcLogger)logger2).Trace("Common config in single server \r\n" + string.Format("Revision = {0}\r\nSecChannels count = {1}", GetCommonConfigRevision(commonConfig), GetSecChannelsCount(commonConfig.Config)));
			LogSingleServerConfig(commonConfig);
		}
		else
		{
			((IMcLogger)logger2).Trace("Common config in single server is null!");
		}
		// The controller is notified whether or not a config was found.
		NotifyConfigChanged(_commonConfigController);
	}

	private void OnSingleServerConfigChanged(Gardalor.ConfigProviding.SingleServerConfig singleServerConfig)
	{
		// The flag is true only while the incoming config is being applied.
		isApplyingConfig = true;
		SetNewCommonConfig(singleServerConfig.Config);
		isApplyingConfig = false;
	}

	private void SetNewCommonConfig(Gardalor.Config.CommonConfig commonConfig)
	{
		ApplyCommonConfig(_commonConfigController, commonConfig);
	}

	private void OnAvailabilityChanged(Gardalor.Common.AvailabilityStatus status)
	{
		// Every status other than Available stores false.
		bool isAvailable = status == Gardalor.Common.AvailabilityStatus.Available;
		availabilityState.Value = isAvailable;
	}

	private void OnChannelStopRequested(Guid channelId)
	{
		rtChannelController.StopRtChannel(channelId);
	}

	private void OnChannelStartRequested(Guid channelId)
	{
		rtChannelController.StartRtChannel(channelId);
	}

	public void StartServer()
	{
		lifecycleHost.OnStarting();
		isRunning = true;
		lastSyncTime = DateTime.UtcNow;
		// Each array gets 1000 values in -5000..4999, because Next(10000) returns 0..9999.
		channelIds = new int[1000];
		randomOffsetsB = new int[1000];
		Random random = new Random(DateTime.Now.Millisecond);
		for (int i = 0; i < 1000; i++)
		{
			channelIds[i] = random.Next(10000) - 5000;
			randomOffsetsB[i] = random.Next(10000) - 5000;
		}
		InitializeServer();
		// The previous subscription is disposed before it is replaced, so a repeated start does
		// not keep the old feed.
		channelSubscription?.Dispose();
		ChannelFeed channelFeed = new ChannelFeed(_channelsConfigReader);
		channelSubscription = ResolveConfigRecord(channelDataSource, channelFeed);
		if (!IsStreamStatisticDisabled(debugParams))
		{
			// An existing updater is terminated before a new one is created.
			if (_streamStatisticsUpdater != null)
			{
				TerminateStatisticsUpdater(_streamStatisticsUpdater);
			}
			_streamStatisticsUpdater = CreateStreamStatisticsUpdater(powerMonitor, ServerId, () => _commonConfigController.GetSettings());
		}
		else
		{
			((IMcLogger)logger2).Trace("One LTV server mode");
			Log("One LTV server mode");
		}
		try
		{
			// A failure here is only traced, and serverProblems keeps its earlier value.
			serverProblems = GetDefaultServerProblems();
		}
		catch (Exception ex)
		{
			TraceException(ex, "");
		}
		// isLicenseValid becomes true inside this branch. A second call therefore skips session
		// setup and only writes the port file, runs post-start actions and releases the license
		// manager.
		if (!isLicenseValid)
		{
			int httpPort = 18080;
			// Settings come from the reader, or are generated if the reader gives none, and are
			// then published to ServerContext.
			if (ServerSettings == null)
			{
				_serverSettings = GetServerSettings(_singleServerConfigReader);
				if (_serverSettings == null)
				{
					_serverSettings = GenerateServerSettings(eventLogger);
				}
				ServerContext.SetNewServerSettings(_serverSettings);
			}
			// Both ports are checked when settings are absent or port opening is enabled. A port
			// of 0 or less is skipped.
			if (ServerSettings == null || GetPortOpeningEnabled(ServerSettings) == true)
			{
				var authorizatorHolder = GetAuthorizatorHolder(_LHOM5C0bvPN95oI6ASbs2oueVvU);
				if (port > 0)
				{
					Log("Current port: " + port);
					CheckAuthorization(authorizatorHolder, port, "ServerPort");
				}
				if (httpPort > 0)
				{
					Log("Current HTTP port: " + httpPort);
					CheckAuthorization(authorizatorHolder, httpPort, "HttpPort");
				}
			}
			// The session uses the resolved port, HTTP port 18080 and a request built from
			// credentialStore, and is kept as configWatcher.
			AuthorizedSession session = CreateAuthorizedSession(port, httpPort, "", _authorizator);
			SendSessionRequest(session, CreateSessionRequest(credentialStore));
			configWatcher = session;
			isLicenseValid = true;
			// StartupSuccess is set only when no earlier startup step reported a warning, error
			// (a refused licence among them) or in-progress state.
			if (serverStateHolder.GetState() != Gardalor.ServerStates.StartupWarning && serverStateHolder.GetState() != Gardalor.ServerStates.StartupError && serverStateHolder.GetState() != Gardalor.ServerStates.StartupExecuting && serverStateHolder.GetState() != Gardalor.ServerStates.Error)
			{
				SetServerState(serverStateHolder, Gardalor.ServerStates.StartupSuccess);
			}
			// On StartupError, a successful load of the listening port returns at once. This skips
			// session start, services, the port file and post-start actions.
			if (serverStateHolder.GetState() == Gardalor.ServerStates.StartupError)
			{
				if (TryLoadListeningPort())
				{
					Log("Start listening port was successfully loaded");
					return;
				}
				Log("Start listening port was NOT loaded");
			}
			// If the session fails to start, state 1 is reported and the method returns without
			// writing the port file.
			if (!TryStartSession(configWatcher))
			{
				((IMcLogger)logger2).Error("Not started wcf server!");
				errorReporter.SetServerState(1, "WCF server not started");
				return;
			}
			string startedMessage = string.Format("WCF server {0} successfully started, HTTP port {1}", port, httpPort);
			((IMcLogger)logger2).Trace(startedMessage);
			Log(startedMessage);
			// This path needs an edition that supports UPnP, no marker file, and either no
			// settings or UseUpnp set. The note passed on depends on the current startup state.
			if (IsUpnpSupported(GetCurrentEdition()) && !File.Exists(AppPaths.MarkerFilePath) && (ServerSettings == null || GetUseUpnp(ServerSettings) == true))
			{
				string upnpStateNote = "";
				if (serverStateHolder.GetState() == Gardalor.ServerStates.StartupExecuting)
				{
					upnpStateNote = " , но в процессе запуска";
				}
				else if (serverStateHolder.GetState() == Gardalor.ServerStates.StartupError)
				{
					upnpStateNote = " , но указанных портов нет в локальной конфигурации";
				}
				else if (serverStateHolder.GetState() == Gardalor.ServerStates.StartupSuccess)
				{
					upnpStateNote = " в соответствии с локальной конфигурацией";
				}
				SetUpdSendingLogMessage(port, upnpStateNote);
				((IMcLogger)logger2).Trace("lsnr: WCF-сервер успешно запущен");
				Log("lsnr: WCF-сервер успешно запущен");
			}
			else
			{
				((IMcLogger)logger2).Trace("lsnr: WCF-сервер успешно запущен. Работа через графический интерфейс отключена в соответствии с конфигурацией сервера.");
				Log("lsnr: WCF-сервер успешно запущен. Работа через графический интерфейс отключена в соответствии с конфигурацией сервера.");
			}
			if (IsPushServerEnabled)
			{
				try
				{
					// An exception here, for example from missing ServerSettings, is traced, and
					// "started" is still logged below.
					realTimeChannels = CreateChannelStore(_channelsConfigReader, ServerSettings.Host, ServerSettings.PortHTTP, GetPushServerPassword(ServerSettings));
					if (_commonConfigController.GetSettings() != null)
					{
						// Only channels that pass IsPushToCloud begin recording.
						foreach (SecChannel channel in from x in GetSecChannels(_commonConfigController.GetSettings().Config)
							where ChannelFilter.IsPushToCloud(x)
							select x)
						{
							BeginChannelRecording(realTimeChannels, GetChannelId(channel));
						}
					}
				}
				catch (Exception ex)
				{
					TraceException(ex, "Create and start ServerToClientSender");
					((IMcLogger)logger2).Trace("Error starting ServerToClientSender");
				}
				((IMcLogger)logger2).Trace("ServerToClientSender started");
				Log("ServerToClientSender started");
			}
			StartServices();
			if (!CheckLicenseStatus() && !IsGatewayForbidden(_serverSettings.GatewaySettings))
			{
				HasFeatureEnabled(VerifyConfigurationForStartServer());
			}
		}
		else
		{
			((IMcLogger)logger2).Trace("Attempt to run a server that has already been started.");
		}
		WritePortFile();
		try
		{
			RunPostStartActions();
		}
		catch (Exception ex)
		{
			TraceException(ex, "");
		}
		ReleaseLicenseManager(GetLicenseManager());
	}

	private void WritePortFile()
	{
		try
		{
			// The port is written as ASCII decimal digits, so 8080 becomes "8080". A write failure
			// is logged and not rethrown.
			FileOps.WriteAllBytes(Path.Combine(MainFolders.ProgramDataPath, "Port.txt"), Encoding.ASCII.GetBytes(port.ToString()));
		}
		catch (Exception e)
		{
			ErrorLog.LogException(e, "Ошиибка записи порта в файл");
		}
	}
}
