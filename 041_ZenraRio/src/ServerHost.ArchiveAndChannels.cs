/*
 * Brings up the archive, network drives and video channels during server start and applies channel
 * changes while the server runs. StartArchive loads or creates the archive configuration, builds
 * the archive manager, prepares its drives, registers every channel with it and may start a thread
 * that watches archive progress. StartChannels and ApplyChannelChanges then add and start the
 * real-time channels on the channel controller. MakeStartingActions runs the start sequence and
 * the watchdog loop, and ShutdownServices handles stopping. The archive context, the channel
 * definition lists and the disabled-channel lists are shared across these methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Gardalor;
using Gardalor.Server;
using Gardalor.Threads;
using System.Linq;
using System.Text;
using Gardalor.Config;
using Gardalor.Archiving;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using System.Threading;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
	/// <summary>
	/// Шара сетевой папки по локальному пути
	/// </summary>
	private bool ShareOneNetworkFolder(Gardalor.Config.NetworkDriveSettings ds)
	{
		// The return value is decided only by exceptions and by the attach stage below. A timeout
		// or non-zero exit code in this first call is logged but does not change the result.
		bool retVal = true;
		try
		{
			using (Process p = new Process())
			{
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.CreateNoWindow = true;
				p.StartInfo.RedirectStandardOutput = true;
				p.StartInfo.RedirectStandardInput = true;
				p.EnableRaisingEvents = false;
				p.StartInfo.RedirectStandardError = true;
				p.StartInfo.FileName = "net.exe";
				// This first call gets only the "use" verb and, when present, the user switch, for
				// example "use /user:op ". It carries no drive, share or password.
				StringBuilder net_use_cmd = new StringBuilder();
				net_use_cmd.Append(@"use ");
				// The login is passed only when it is not blank and has at least two characters.
				if (!String.IsNullOrWhiteSpace(ds.login) && ds.login.Length >= 2)
				{
					net_use_cmd.Append("/user:");
					net_use_cmd.Append(StripQuotes(ds.login));
					net_use_cmd.Append(@" ");
				}
				p.StartInfo.Arguments = net_use_cmd.ToString();
				p.Start();
				// The process gets up to 60 seconds. If it is still running after that it is
				// killed, and ExitCode is read only after that point.
				if (!p.WaitForExit(60000))
				{
					p.Kill();
					LogForced("Не удалось подключить сетевой диск " + ds.localPath + ".");
				}
				if (p.ExitCode != 0)
					LogError(String.Concat(new object[] { "Код возврата: ", p.ExitCode, ", не удалось подключить сетевой диск ", ds.localPath, "." }));
			}
		}
		catch (Exception ex)
		{
			LogError(ex.ToString());
			retVal = false;
		}

		// This stage runs even when the first call threw, so one failure does not stop the attach
		// attempts.
		try
		{
			Thread.Sleep(200);
			// только не на сигнальном сервере
			if ((ServerSettings != null) && (!ServerSettings.isTrafficSignalServer)
				&& (String.IsNullOrWhiteSpace(ds.networkPath) || String.IsNullOrWhiteSpace(ds.pass)))
			{
				retVal = false;
			}
			else
			{
				bool ok = false;
				// Up to five attempts, with a two-second pause after each failed one, including
				// the last. A drive that never attaches costs about ten seconds of pauses plus the
				// process run times.
				for (int l = 0; l < 5; l++)
				{
					if (AttachNetworkDrive(ds))
					{
						ok = true;
						break;
					}
					Thread.Sleep(2000);
				}
				if (!ok)
				{
					retVal = false;
				}
			}
		}
		catch (Exception ex)
		{
			LogError(ex, "");
			retVal = false;
		}
		return retVal;
	}

	/// <summary>
	/// Подключение сетевого диска по локальному пути
	/// </summary>
	/// <param name="ds"></param>
	/// <returns></returns>
	private static bool AttachNetworkDrive(Gardalor.Config.NetworkDriveSettings ds)
	{
		// Both a timeout and a non-zero exit code set the result to false. A thrown exception is
		// logged and also returns false.
		bool retVal = true;
		try
		{
			using (Process p = new Process())
			{
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.CreateNoWindow = true;
				p.StartInfo.RedirectStandardOutput = true;
				p.StartInfo.RedirectStandardInput = true;
				p.EnableRaisingEvents = false;
				p.StartInfo.RedirectStandardError = true;
				p.StartInfo.FileName = "net.exe";
				// Only the non-blank fields are added, each quoted after StripQuotes. For login
				// op, local path Z: and share \\host\share, plus a password, the arguments become:
				// use /user:op "Z:" "\\host\share" "<pass>" /persistent:no, with a trailing space.
				StringBuilder net_use_cmd = new StringBuilder();
				net_use_cmd.Append(@"use ");
				if (!String.IsNullOrWhiteSpace(ds.login) && ds.login.Length >= 2)
				{
					net_use_cmd.AppendFormat("/user:{0} ", StripQuotes(ds.login));
				}
				if (!String.IsNullOrWhiteSpace(ds.localPath))
					net_use_cmd.AppendFormat("\"{0}\" ", StripQuotes(ds.localPath));
				if (!String.IsNullOrWhiteSpace(ds.networkPath))
					net_use_cmd.AppendFormat("\"{0}\" ", StripQuotes(ds.networkPath));
				if (!String.IsNullOrWhiteSpace(ds.pass))
					net_use_cmd.AppendFormat("\"{0}\" ", StripQuotes(ds.pass));
				// The mapping is not kept across logons, so it has to be made again at every
				// start.
				net_use_cmd.Append("/persistent:no ");
				p.StartInfo.Arguments = net_use_cmd.ToString();
				p.Start();
				if (!p.WaitForExit(60000))
				{
					p.Kill();
					LogForced("Не удалось подключить сетевой диск " + ds.localPath + ".");
					retVal = false;
				}
				if (p.ExitCode != 0)
				{
					LogForced(String.Concat(new object[] { "Код возврата: ", p.ExitCode, ", не удалось подключить сетевой диск ", ds.localPath, "." }));
					retVal = false;
				}
			}
		}
		catch (Exception ex)
		{
			retVal = false;
			LogError(ex, "");
		}
		return retVal;
	}

	/// <summary>
	/// Removes every double quote so a value cannot end the quoted argument it is placed in.
	/// Callers pass only values they have already checked as non-blank, because a null value would
	/// throw here.
	/// </summary>
	private static string StripQuotes(string value)
	{
		return value.Replace("\"", String.Empty);
	}

	private void ShareNetworkFolders()
	{
		try
		{
			// Nothing is logged or shown when there are no drives configured. The result of each
			// ShareOneNetworkFolder call is ignored, so "[OK]" is reported even when a drive
			// failed.
			if ((ServerSettings != null) && (ServerSettings.networkDrives != null) && (ServerSettings.networkDrives.Count > 0))
			{
				ConsoleWriteLine("Работа с Сетевыми Ресурсами");
				ShowMessage(this, "Работа с Сетевыми Ресурсами");
				// Drives are mapped only when the configured platform counts as Unix. On other
				// platforms the step is skipped with a message.
				if (IsUnixPlatform(ServerSettings.platform))
				{
					foreach (Gardalor.Config.NetworkDriveSettings ds in ServerSettings.networkDrives)
					{
						ShareOneNetworkFolder(ds);
					}
				}
				else
				{
					ConsoleWriteLine("ОС семейства Windows, сетевые диски не требуют подключения. Пропуск...");
					ShowMessage(this, "Пропуск");
				}
				ConsoleWriteLine("Сетевые ресурсы [OK]");
				ShowMessage(this, "Сетевые ресурсы [OK]");
			}
		}
		catch (Exception ex)
		{
			LogError(ex, "ПРИ РАБОТЕ С СЕТЕВЫМИ РЕСУРСАМИ");
		}
	}

	/// <summary>
	/// Runs in a fixed order: resolve the configuration, validate the path, build and enable the
	/// manager, prepare the drives, then register channels. The steps after the inner try, such as
	/// the storage sender and the disk monitor, are reached only if archive initialization
	/// succeeded.
	/// </summary>
	private void StartArchive()
	{
		ArchiveStartupContext archiveStartupContext;

		try
		{
			LoggerFactory.CreateLogger("Archive.Init").LogInfo("ИНИЦИАЛИЗАЦИЯ АРХИВА");
			string fbArchivePath = CheckAndCreateFirebirdArchivePath();
			ArchiveConfig archiveConfig = null;

			// A missing archive file leads to a new configuration, which is stamped with the
			// current UTC time and handed to the controller. An existing file must already be in
			// the registry, and if it is not, the exception goes to the outer catch, is logged
			// there and rethrown.
			if (!File.Exists(fbArchivePath))
			{
				LoggerFactory.CreateLogger("Archive").LogInfo(String.Format("Файл Архива не найден: {0}Создание нового файла...", fbArchivePath));
				ArchiveConfig newArchiveConfig = GenerateNewArchiveConfigHelper(fbArchivePath);
				newArchiveConfig.NewArchiveStartTime = DateTime.UtcNow;
				archiveConfig = newArchiveConfig;
				ArchiveControllerInstance.SetNewArchiveConfig(archiveConfig);
			}
			else
			{
				archiveConfig = ArchiveControllerInstance.GetArchiveConfigByPath(fbArchivePath, fbArchivePath);

				if (archiveConfig == null)
				{
					LoggerFactory.CreateLogger("Archive.Registry").LogInfo("Не найден архив в реестре");
					throw new ЕщёОдноИсключениеАрхива("Не найден архив в реестре");
				}

				if (archiveConfig.NewArchiveStartTime == null)
				{
					archiveConfig.NewArchiveStartTime = DateTime.UtcNow;
				}
			}

			// The path is checked again after the manager is created. The first check runs here in
			// the outer try, so a failure is rethrown, while the second check's failure goes to
			// the inner catch and only sets ReadError.
			if (!ArchivePathValidator.IsRightArchivePath(archiveConfig))
			{
				LoggerFactory.CreateLogger("Archive.Init").LogInfo("Путь Архива некорректен");
				throw new ЕщёОдноИсключениеАрхива("Путь Архива некорректен");
			}

			archiveContext = null;

			try
			{
				// An empty ArchiveId marks a new archive. It is given a fresh Guid and the
				// max-depth file is deleted, and a failed delete is only logged.
				bool isNewArchive = (archiveConfig.ArchiveId == Guid.Empty);
				if (isNewArchive)
				{
					archiveConfig.ArchiveId = Guid.NewGuid();
					LoggerFactory.CreateLogger("Archive").LogInfo(String.Format("Присваиваем архиву новый ID: {0}", archiveConfig.ArchiveId));
					try
					{
						File.Delete(GetMaxAllowedDepthFilePath());
					}
					catch (Exception exp1)
					{
						LogError(exp1, "");
					}
				}
				// The flag passed on is the opposite of DisableForOldVersion.
				bool isResetDisabled = !archiveConfig.FirebirdConfig.DisableForOldVersion;
				archiveContext = CreateArchiveManager(archiveConfig, isResetDisabled, GetArchiveConfigReader(_configController), powerMonitor, _commonConfigController);
				SetArchiveEnabled(archiveContext, serverId, true);
				CheckArchiveState(archiveContext);
				if (!ArchivePathValidator.IsRightArchivePath(archiveConfig))
				{
					LoggerFactory.CreateLogger("Archive.Check").LogInfo("ПУТЬ АРХИВА НЕ ЯВЛЯЕТСЯ КОРРЕКТНЫМ");
					throw new ЕщёОдноИсключениеАрхива("ПУТЬ АРХИВА НЕ ЯВЛЯЕТСЯ КОРРЕКТНЫМ");
				}

				ReloadArchiveDrives(GetArchiveConfigReader(_configController));
				LoggerFactory.CreateLogger("Archive").LogInfo("ТЕКУЩИЙ АРХИВ - НАСТРАИВАЕМ ПАРАМЕТРЫ...");
				List<Guid> allValidChannels = new List<Guid>();
				List<string> allValidNames = new List<string>();
				// Logic-drive configurations are loaded and the server settings saved under
				// stateLock, so other users of that lock do not see the drive list while it is
				// half updated.
				lock (stateLock)
				{
					LoadLogicDrivesConfigsFor(GetArchiveConfigReader(_configController), ServerSettings.archiveDrivesList, ServerSettings.archiveDrivesList, allValidChannels, allValidNames, archiveConfig, serverId);
					PersistServerSettings(eventLogger, ServerSettings);
				}
				CheckArchiveDrivesAreLocal();
				ScanLogicDrivesFromDisks(archiveContext, ServerSettings.archiveDrivesList, ServerSettings.archiveDrivesList, allValidChannels, allValidNames, archiveConfig, serverId);
				// Writes one double as eight bytes with BinaryWriter into the max-depth file. The
				// write happens after the drives are scanned, and a failure is only logged.
				try
				{
					using (MemoryStream depthStream = new MemoryStream())
					{
						using (BinaryWriter depthWriter = new BinaryWriter(depthStream))
						{
							depthWriter.Write(1.24);
						}
						File.WriteAllBytes(GetMaxAllowedDepthFilePath(), depthStream.ToArray());
					}
				}
				catch (Exception exp2)
				{
					LogError(exp2, "");
				}
				// Pending archive operations are handled only for an archive that existed before,
				// because a newly created one has none.
				if (!isNewArchive)
				{
					LoggerFactory.CreateLogger("Archive.Check").LogInfo("Обработка незавершённых операций архива");
					ProcessPendingArchive(archiveContext.PendingArchive);
				}
			}
			catch (Exception ex)
			{
				LoggerFactory.CreateLogger("Archive").LogError(ex, "ОШИБКА ИНИЦИАЛИЗАЦИИ АРХИВА");
				LogError(ex, ": ИНИЦИАЛИЗАЦИЯ АРХИВА");
				SetServerState(serverStateHolder, ServerStates.ReadError);
				return;
			}

			RegisterChannelsInArchive();
			if (archiveContext.StatusHelper != null && archiveContext.StatusHelper.IsRebootIfArchiveProblemDetected)
			{
				// The progress monitor thread starts only when the status helper asks for a reboot
				// on archive problems. It receives the archive context as its state object.
				ThreadsHelper.ExecThread(new ParameterizedThreadStart(MonitorArchiveProgress), "Мониторинг проблем Архива", archiveContext);
			}
		}
		catch (DatabaseException)
		{
			throw;
		}
		catch (Exception ex)
		{
			LogError(ex, "\n*********\n" + "Ошибка создания архива. Перезагрузка ПК может не помочь" + "\n*********\n");
			throw;
		}

		_archiveInfoToStorageSender = new ArchiveInfoToStorageSender(archiveContext, _singleServerConfigReader);

		diskMonitor.InitializeAnalysersFabric(archiveContext, archiveContext, credentialStore);

		archiveStartupContext = CreateDiskMonitor(archiveContext);

		ApplyMapEntry(CreateConfigMap(), archiveStartupContext);
	}

	/// <summary>
	/// Разшариваем папки Сетевых Архивов
	/// </summary>
	private void CheckArchiveDrivesAreLocal()
	{
		try
		{
			// For an empty drive list, All returns true, so the method returns without starting a
			// session. A session is started as soon as at least one drive is a network drive.
			bool isAllNoNetwork = ServerSettings.archiveDrivesList.All(drive => drive.DriveType != DriveType.Network);
			if (isAllNoNetwork)
			{
				return;
			}

			LoggerFactory.CreateLogger("Archive.Share").LogInfo("ШАРИМ БАЗУ HA");
			InitializeSession(GetArchiveConfigReader(_configController));
		}
		catch (Exception ex)
		{
			LogError(ex, " PrepareSharedAccess");
		}
	}

	/// <summary>
	/// Шарим каналы
	/// </summary>
	private void RegisterChannelsInArchive()
	{
		// Only the own-channel loop holds licenseLock. Reserved and replication channels are
		// registered outside it.
		lock (licenseLock)
		{
			foreach (SecChannel channel in _myChannelsDefs)
			{
				ArchiveChannelBinding channelBinding = GetChannelThinningsPlan(channel, timeSyncService);
				TryRegisterArchiveChannel(archiveContext, serverId, channel.ID, channel.Name, ArchiveChannelType.Default, channelBinding);
			}
		}
		foreach (SecChannel channel in lifecycleHost.MyAllReservedChannelsDefs)
		{
			ArchiveChannelBinding channelBinding = GetChannelThinningsPlan(channel, timeSyncService);
			TryRegisterArchiveChannel(archiveContext, serverId, channel.ID, channel.Name, ArchiveChannelType.Reserved, channelBinding);
		}
		// Replication channels do not use a per-channel thinning plan. They get a fresh plan
		// filled from the default replication settings and are registered with the Default type.
		foreach (SecChannel channel in _myReplicationChannelsDefs)
		{
			ArchiveChannelBinding channelBinding = CreateThinningsPlan();
			ReplicationSettings replicationSettings = ReplicationSettings.Default;
			ApplyThinningsPlan(channelBinding, replicationSettings);
			TryRegisterArchiveChannel(archiveContext, serverId, channel.ID, channel.Name, ArchiveChannelType.Default, channelBinding);
		}
		// Called once, after every channel kind has been registered.
		DisposeArchiveServices(archiveContext);
	}

	/// <summary>
	/// Checks the manager's ProgressCounter about every 30 seconds and sleeps one second between
	/// checks. Five checks in a row with no change, such as a counter stuck at 7 from check 1 to
	/// check 5, make unchangedChecks reach 5, which is above 4. The thread then logs the problem,
	/// calls VerifyProtectionCheck and ends. The first check compares against 0, so a counter that
	/// starts at 0 counts as unchanged.
	/// </summary>
	private void MonitorArchiveProgress(object state)
	{
		try
		{
			int unchangedChecks = 0;
			int lastProgress = 0;
			// If the state object is not an ArchiveManager, the monitor logs that and exits at
			// once.
			ArchiveManager archiveManager = state as ArchiveManager;
			if (archiveManager == null)
			{
				LogForced("Мониторинг проблем Архива: архив не передан");
				return;
			}
			int lastCheckTick = Environment.TickCount;
			while (!isClosing)
			{
				if (IsTimeElapsed(lastCheckTick, 30000d))
				{
					lastCheckTick = Environment.TickCount;
					if (archiveManager.ProgressCounter == lastProgress)
					{
						unchangedChecks++;
						if (unchangedChecks > 4)
						{
							LogForced("Архив не отвечает");
							VerifyProtectionCheck(30, GetArchiveCriticalProblemMessage(), true);
							return;
						}
					}
					else
					{
						unchangedChecks = 0;
					}
					lastProgress = archiveManager.ProgressCounter;
				}
				else
				{
					Thread.Sleep(1000);
				}
			}
		}
		catch (Exception ex)
		{
			LogError(ex, "Мониторинг проблем Архива");
		}
	}

	/// <summary>
	/// Делаем активными настройки каналов. То есть действительно запускаем или останавливаем каналы согласно настройкам в них.
	/// </summary>
	private void StartChannels()
	{
		// Own channels marked disabled are only recorded in _myDisabledChannelsDefs. Enabled ones
		// are added and started.
		foreach (SecChannel channelDef in _myChannelsDefs)
		{
			if (channelDef.IsDisabled)
			{
				_myDisabledChannelsDefs.Add(channelDef);
				continue;
			}

			try
			{
				rtChannelController.AddRealTimeCameraChannel(channelDef.ID, GardalorServer.ChannelInServerType.Default);

				rtChannelController.StartRtChannel(channelDef.ID);
			}
			catch (Exception ex)
			{
				// A channel that fails to start is marked disabled, and any streamer core or
				// real-time channel already created for it is removed, so no half-registered
				// channel is left.
				LogError(ex, " MakeChannelsActive ");
				_myDisabledChannelsDefs.Add(channelDef);

				if (HasChannelConfig(diskMonitor, channelDef.ID))
				{
					diskMonitor.RemoveStreamerCore(channelDef.ID);
				}

				if (rtChannelController.IsRealTimeCameraChannelExist(channelDef.ID))
				{
					rtChannelController.RemoveRtChannel(channelDef.ID);
				}
			}
		}

		// Reserved channels are added but not started here. Disabled ones and ones that fail to
		// add go to the host's disabled reserve list.
		foreach (SecChannel channelDef in lifecycleHost.MyAllReservedChannelsDefs)
		{
			try
			{
				if (!channelDef.IsDisabled)
				{
					rtChannelController.AddRealTimeCameraChannel(channelDef.ID, GardalorServer.ChannelInServerType.Reserved);
				}
				else
				{
					lifecycleHost.AddDisabledReserveChannel(channelDef);
				}
			}
			catch (Exception exception)
			{
				LogError(exception, " MakeChannelsActive Reserved ");
				lifecycleHost.AddDisabledReserveChannel(channelDef);
			}
		}

		// Disabled replication channels are skipped. A failure is only logged and the channel is
		// not put on any disabled list.
		foreach (SecChannel channelDef in _myReplicationChannelsDefs)
		{
			try
			{
				if (channelDef.IsDisabled)
				{
					continue;
				}

				rtChannelController.AddRealTimeCameraChannel(channelDef.ID, GardalorServer.ChannelInServerType.Replication);

				rtChannelController.StartRtChannel(channelDef.ID);
			}
			catch (Exception ex)
			{
				LogError(ex, " MakeChannelsActive Replication ");
			}
		}
	}

	/// <summary>
	/// Считываем настройки каналов и перезапускаем или запускаем или останавливаем каналы, которые в них указаны
	/// </summary>
	private void ApplyChannelChanges()
	{
		// The disabled list is rebuilt from the current definitions on every call instead of being
		// added to.
		_myDisabledChannelsDefs.Clear();

		foreach (SecChannel channelDef in _myChannelsDefs)
		{
			if (channelDef.IsDisabled)
			{
				_myDisabledChannelsDefs.Add(channelDef);
			}
		}

		// Only channels in the change lists are added and started, and changed channels that are
		// now disabled are not stopped here. An exception is logged and rethrown, which skips the
		// Clear calls at the end so the pending change lists stay as they are.
		foreach (SecChannel channelDef in _changeChannels)
		{
			try
			{
				if (!channelDef.IsDisabled)
				{
					rtChannelController.AddRealTimeCameraChannel(channelDef.ID, GardalorServer.ChannelInServerType.Default);
					rtChannelController.StartRtChannel(channelDef.ID);
				}
			}
			catch (Exception ex)
			{
				LogError(ex, "ResetChannels(C1)");
				throw;
			}
		}

		// Refreshes the host's changed settings before its ChangeReservedChannels list is read.
		lifecycleHost.GetChangedServerSettings();
		foreach (SecChannel channelDef in lifecycleHost.ChangeReservedChannels)
		{
			try
			{
				if (!channelDef.IsDisabled)
				{
					rtChannelController.AddRealTimeCameraChannel(channelDef.ID,
						GardalorServer.ChannelInServerType.Reserved);

					// A reserved channel is started only when its ID is in the course list.
					// Otherwise it is only added.
					if (IsChannelIdExistInCourseList(channelDef.ID))
					{
						rtChannelController.StartRtChannel(channelDef.ID);
					}
				}
			}
			catch (Exception ex)
			{
				LogError(ex, "ResetChannels(C2)");
				throw;
			}
		}

		foreach (SecChannel channelDef in _changeReplicationChannels)
		{
			try
			{
				if (!channelDef.IsDisabled)
				{
					rtChannelController.AddRealTimeCameraChannel(channelDef.ID, GardalorServer.ChannelInServerType.Replication);
					rtChannelController.StartRtChannel(channelDef.ID);
				}
			}
			catch (Exception ex)
			{
				LogError(ex, "ResetChannels(C3)");
				throw;
			}
		}

		_changeChannels.Clear();
		lifecycleHost.ClearNotValidChannelsFromDisabledChannels();
		_changeReplicationChannels.Clear();
	}

	public Gardalor.IMcLogger Logger
	{
		get
		{
			return logger;
		}
	}

	/// <summary>
	/// Returns the text unchanged.
	/// </summary>
	public string GetFormattedLogStr(string info)
	{
		return info;
	}

	/// <summary>
	/// Does nothing when no real-time channel set exists. Otherwise recording follows the channel's
	/// push-to-cloud setting, starting when it is on and stopping when it is off.
	/// </summary>
	private void OnChannelChanged(Guid cameraId)
	{
		SecChannel channelConfig = GetChannelDefinition(FindChannelConfigById(_channelsConfigReader, cameraId));

		if (realTimeChannels != null)
		{
			if (IsPushToCloudEnabled(channelConfig))
			{
				BeginChannelRecording(realTimeChannels, channelConfig.ID);
			}
			else
			{
				StopChannelRecording(realTimeChannels, channelConfig.ID);
			}
		}
	}

	/// <summary>
	/// Stops reserve servers for the channel first. For multicast channels it then sets a stream
	/// type on the broadcasting core for each sub-stream, and last it stops cloud recording if that
	/// was on.
	/// </summary>
	private void OnChannelRemoved(Guid cameraId)
	{
		SecChannel channelConfig = GetChannelDefinition(FindChannelConfigById(_channelsConfigReader, cameraId));

		lifecycleHost.StopReserveAvailableServers(cameraId);

		if (_broadcastingCore != null && IsMulticastEnabled(channelConfig))
		{
			foreach (SubStreamParameters parameters in GetChannelSubStreams(channelConfig))
			{
				SetStreamType(_broadcastingCore, cameraId, GetSubStreamType(parameters));
			}
		}

		if (realTimeChannels != null && IsPushToCloudEnabled(channelConfig))
		{
			StopChannelRecording(realTimeChannels, channelConfig.ID);
		}
	}

	/// <summary>
	/// Each step has its own try, so Release still runs when reporting the shutdown throws.
	/// </summary>
	private void ShutdownServices()
	{
		try
		{
			ReportServerProblem(ServerProblems.Shutdown);
		}
		catch (Exception ex)
		{
			LogError(ex, "");
		}
		try
		{
			Release();
		}
		catch (Exception ex)
		{
			LogError(ex, "");
		}
	}

	private void MakeStartingActions()
	{
		// The server configuration, health monitor, event channel and logger are set up first, and
		// CurrentHost is set before the watchdog thread starts, which reads healthMonitor.
		InitializeServerConfig();
		healthMonitor = new ServerStatusMonitor(storageNotifier);
		_serverRealTimeSystemEventsChannel = CreateRealTimeEventsChannel();
		logger = GetMcLogger();
		ShowMessage(this, String.Format("ServerId:{0}", errorCount));

		CurrentHost = this;

		ThreadsHelper.ExecThread(new ThreadStart(RunWatchdogLoop), "ServerCycle");

		// SystemStarted stays false while the session starts, files are migrated and security is
		// configured, and becomes true only after those steps.
		IpDevicesCommon.SystemStarted = false;

		ServerConfigBinding configBinding = CreateSessionContext(_configController);
		frameSource = GetSessionHandle(configBinding);
		RunSession(frameSource);
		FileMigrator.Migrate();
		ConfigureSecurity(securityManager);

		IpDevicesCommon.SystemStarted = true;
		ChannelsSource channelsSource = CreateStreamPipe(storageNotifier);
		ChannelFeed2 storageFeed = CreateStorageNotifier();
		ChannelFeed2 networkFeed = CreateNetworkNotifier();
		ChannelFeed2 recordingFeed = CreateRecordingNotifier();
		ChannelFeed2 streamFeed = CreateNotifierForStream(channelsSource);
		ChannelFeed2 licenseFeed = CreateLicenseNotifier();
		ChannelFeed2 unauthorizedDeviceFeed = CreateUnauthorizedDeviceNotifier(_channelsConfigReader, rtChannelController);
		ChannelFeed2 lostConnectionFeed = CreateLostConnectionNotifier(_channelsConfigReader, rtChannelController);

		((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(networkFeed);
		((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(licenseFeed);
		((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(streamFeed);
		((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(recordingFeed);
		((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(lostConnectionFeed);
		((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(unauthorizedDeviceFeed);
		// The storage feed is optional and is added only when it was created.
		if (storageFeed != null)
		{
			((IChannelFeedCollection)configSynchronizer).AddFeed<ChannelFeed2>(storageFeed);
		}

		GetPerformanceServerInfo(GetPerformanceInfoSource(GetChannelsReaderSource(_configController)));

		// The disk monitor is told the system has started only after all feeds are attached. The
		// server-started event is sent last.
		diskMonitor.SetSystemStarted(true);

		ReleaseLicenseSlot(ServerId);

		CoreEvent pEvent = BuildCoreEvent(CreateServerStartedEvent(), CreateInitiator(SystemInitiatorTypes.System), EventCategories.Server);
		DistributeCoreEvent(pEvent);
	}

	/// <summary>
	/// Runs until isDisposed is set. Exceptions are logged and the loop keeps going, so one failed
	/// pass does not stop the watchdog.
	/// </summary>
	private void RunWatchdogLoop()
	{
		_ = DateTime.UtcNow;

		int lastRecalculationTick = Environment.TickCount;
		while (!isDisposed)
		{
			try
			{
				if (forceRecalculationTimeTables || IsTimeElapsed(lastRecalculationTick, 4.32e+07))
				{
					// The flag is cleared before recalculating, so a request that arrives during
					// the recalculation causes another pass on the next loop.
					forceRecalculationTimeTables = false;
					lastRecalculationTick = Environment.TickCount;
					RecalculateTimeTables();
				}
				SetSessionLimit(serverStateHolder, 1000);
				pendingChannelChanges.SleepForAWhile();
				healthMonitor.Update();
				Thread.Sleep(1000);
			}
			catch (Exception ex)
			{
				LogError(ex, "ERR08");
			}
		}
	}

	/// <summary>
	/// Writes two log lines that say, as path - True or path - False, whether server.config and
	/// settings.xml exist in the data and install folders, and whether net.exe exists under the
	/// fixed System32 path.
	/// </summary>
	private void LogDriveInfo()
	{
		Gardalor.IMcLogger driveLogger = LoggerFactory.CreateLogger("Drives");

		string dataConfigPath = Path.Combine(AppPaths.DataFolder, "server.config");
		bool dataConfigExists = File.Exists(dataConfigPath);
		string dataSettingsPath = Path.Combine(AppPaths.DataFolder, "settings.xml");
		bool dataSettingsExists = File.Exists(dataSettingsPath);
		driveLogger.LogInfo(String.Concat("Файлы данных: ",
			String.Format("{0} - {1}; ", dataConfigPath, dataConfigExists),
			String.Format("{0} - {1}", dataSettingsPath, dataSettingsExists)));

		string installConfigPath = Path.Combine(GetInstallPath(), "server.config");
		bool installConfigExists = File.Exists(installConfigPath);
		string installSettingsPath = Path.Combine(GetInstallPath(), "settings.xml");
		bool installSettingsExists = File.Exists(installSettingsPath);
		string systemToolPath = Path.Combine(@"C:\Windows", "System32", "net.exe");
		bool systemToolExists = File.Exists(systemToolPath);
		driveLogger.LogInfo(String.Concat("Файлы установки: ",
			String.Format("{0} - {1}; ", installConfigPath, installConfigExists),
			String.Format("{0} - {1}; ", installSettingsPath, installSettingsExists),
			String.Format("{0} - {1}", systemToolPath, systemToolExists)));
	}
}
