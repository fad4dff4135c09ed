/*
 * Runs multi-server configuration operations over HTTP on top of the base provider: reading the
 * full config and storage info, attaching systems, detaching servers, changing a server's IP or
 * port, and moving the storage role between servers. Most calls go straight to a request sender
 * built from the same URL, credentials and timeout as the base class. Operations that change where
 * the storage lives end with ConfiguratorStorageHelper.ModifyStorageOnServers, which sends the new
 * storage address and id to a list of server URLs. Before each network step, progress text from
 * MultiServersOperationsStrings goes to IWaitDialog.StartLongOperation, and MakeServerMain times
 * every stage with a Stopwatch.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests;
using Gardalor.ClientServer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Gardalor.Util;
using Configurator.TabServers;

namespace Configurator.Common
{
	/// <summary>
	/// Реализует провайдер множественных операций над конфигурацией. В данном случае лишь небольшое количество общих простых методов мультисерверной конфигурации.
	/// </summary>
	internal class AdvancedConfigProvider : ConfigProvider, IAdvancedConfigProvider
	{
		/// <summary>
		/// Second channel to the same server as the base class; delegating methods use it, while
		/// AuthInfo, ServerUrl, GetStorageId and GetStorageUrl come from the base.
		/// </summary>
		private readonly ConfigProviderRequestSender _configProviderRequestSender;
		/// <summary>
		/// Used only by the recovery methods MakeCurrentServerMainFromBackup, MakeCurrentServerMain
		/// and TryFixServer; the other operations log to the loggers on ConfigProviderUtils.
		/// </summary>
		private readonly IMcLogger _actionLogger = LogManager.GetLogger("MultiServerActions");

		#region конструктор

		/// <summary>
		/// Конструктор (Для работы с объектом Конфигурация по http, помимо базовых методов конфигурации).
		/// </summary>
		public AdvancedConfigProvider(string serverUrl, AuthInfo authInfo, int timeoutMs = ConfigProviderRequestSender.DefaultTimeoutMs) :
			base(serverUrl, authInfo, timeoutMs)
		{
			// Built from the constructor's own arguments so that it targets the same server, with
			// the same timeout, as the base provider.
			_configProviderRequestSender = new ConfigProviderRequestSender(serverUrl, authInfo, timeoutMs);
		}		

		#endregion

		#region мн-серверные методы

		/// <summary>
		/// Получает полную конфигурацию системы.
		/// </summary>
		/// <returns>Объект конфигурации</returns>
		public CommonConfig GetFullConfig()
		{
			return _configProviderRequestSender.GetFullConfig();
		}

		/// <summary>
		/// MakeServerMain compares this RevId with the caller's config RevId to decide whether to
		/// reload the full config.
		/// </summary>
		public CommonConfigInfo GetStorageConfigInfo()
		{
			return _configProviderRequestSender.GetStorageConfigInfo();
		}

		public ServerAttachmentStatus GetServerAttachmentStatus(Guid serverId)
		{
			return _configProviderRequestSender.ReceiveServerAttachmentStatus(serverId);
		}

		/// <summary>
		/// This provider's sender is the receiving side; the credentials for the attached server
		/// are supplied through a callback that the helper invokes itself.
		/// </summary>
		public void AttachSystemToCurrentSystem(
			string attachableServerUrl, Func<AuthInfo> getAttachableAuthInfo, CommonConfig currentConfig, IWaitDialog waitDialog)
		{
			ConfiguratorStorageHelper.AttachSystemToCurrentSystem(
				attachableServerUrl, getAttachableAuthInfo, _configProviderRequestSender, currentConfig, waitDialog);
		}

		/// <summary>
		/// Runs synchronously despite the name. Any exception is logged and turned into false, so
		/// callers only see the bool.
		/// </summary>
		public bool TryFixStorageLocalAddressIfNeedAsync(CommonConfig config)
		{
			try
			{
				// The elapsed time goes to the merge logger on success only; the catch branch logs
				// the exception without a timing.
				var sw = Stopwatch.StartNew();
				ConfiguratorStorageHelper.CheckAndFixStorageLocalHost(
					_configProviderRequestSender.ServerUrl, _configProviderRequestSender.AuthInfo, true, config);
				sw.Stop();
				ConfigProviderUtils.MergeActionLogger.LogInfo(string.Format("CheckCurrentSystemOnLocalAddress; time = {0} ", sw.ElapsedMilliseconds));
				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "Ошибка при проверки текущей системы на локальный адрес хранилища");
				return false;
			}
		}

		/// <summary>
		/// Сделать основным сервером системы
		/// </summary>
		public void MakeServerMain(Guid serverId, CommonConfig config, IWaitDialog waitDialog, IUserInteractiveService userInteractiveService, IServerOperationsExecutor serverOperationsExecutor)
		{ 
			// Taken from the caller's config before any reload below, so its URL and name come
			// from that copy. First throws InvalidOperationException if serverId is not in the
			// list.
			var serverToBeStorage = config.Servers.First(a => a.Id == serverId);

			var sw = Stopwatch.StartNew();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo("check revId fullConfig changed");
			waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);
			// The target must answer a server-info request and report a
			// ConfigurationProtocolVersion equal to the current product type, or the operation
			// stops before anything is changed.
			var serverInfo = serverOperationsExecutor.TryGetServerInfo(serverToBeStorage.GetServerUrl());
			if (serverInfo == null)
			{
				throw new ConfigStorageException(
						string.Format(Localization.Strings.Configurator.ConfigStorage.CantFindServer, serverToBeStorage.GetServerUrl()));
			}
			if (serverInfo.ConfigurationProtocolVersion != ProductApi.GetCurrent().GetProductType())
			{
				throw new ConfigStorageException(
						string.Format(Localization.Strings.Configurator.ConfigStorage.ProductTypeDoesntMatchWhileMakeServermain, serverToBeStorage.GetServerUrl()));
			}
			// If the storage's revision differs from the caller's, the full config is reloaded, so
			// the server list and the final save rest on the current revision.
			if (_configProviderRequestSender.GetStorageConfigInfo().RevId != config.RevId)
			{
				config = _configProviderRequestSender.GetFullConfig();
			}
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("FINISH check revId fullConfig changed; time = {0}", sw.ElapsedMilliseconds));

			// Holds the URLs of every server, the future storage included. It is captured now,
			// before the move, and later receives the new storage address.
			var secServerUrls = new List<string>();
			secServerUrls.AddRange(config.Servers.Select(secServer => secServer.GetServerUrl()));

			// проверка наличия хранилища

			sw = Stopwatch.StartNew();
			var newStorageUrl = serverToBeStorage.GetServerUrl();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format(" try get newStorageUrl from config: {0}", newStorageUrl));
			// The new storage URL is sent to every server, where a loopback address would resolve
			// to each receiving machine itself, so it is rejected.
			if (newStorageUrl.IsLocalHostOrLoopback())
			{
				throw new ConfigStorageException(
					 string.Format(Localization.Strings.Configurator.ConfigStorage.NeedChangeLocalIp, newStorageUrl));
			}
			// Read before the detach. The detached server later attaches the system at this URL.
			var currentStorageUrl = _configProviderRequestSender.GetStorageUrl(true);
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("currentStorageUrl: {0}; time = {1}", currentStorageUrl, sw.ElapsedMilliseconds));

			sw = Stopwatch.StartNew();
			// The returned id is discarded. The call serves only as a reachability check that
			// throws ConfigStorageException when no server info comes back.
			TryGetServerId(newStorageUrl);
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("TryGetServerId: {0}; time = {1}", newStorageUrl, sw.ElapsedMilliseconds));

			waitDialog.StartLongOperation(MultiServersOperationsStrings.PrepareServerForBeStorage);
			// No timeout is passed here, so this sender uses the default rather than this
			// provider's timeout.
			var newRequestSender = new ConfigProviderRequestSender(newStorageUrl, AuthInfo);
			sw = Stopwatch.StartNew();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("start DetachServer: {0}", serverId));
			// DetachServer refuses to detach the current storage, so asking to make the storage
			// main again fails at this point.
			DetachServer(serverId, waitDialog);
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("FINISH DetachServer; time = {0}", sw.ElapsedMilliseconds));
			waitDialog.StartLongOperation(MultiServersOperationsStrings.PrepareServerForBeStorage);
			sw = Stopwatch.StartNew();
			// Goes through the new sender, so it queries the detached server itself rather than
			// the storage.
			ConfigProviderUtils.CheckServerWasDetachedFromSystem(newRequestSender);
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("FINISH CheckServerWasDetachedFromSystem; time = {0}", sw.ElapsedMilliseconds));

			waitDialog.StartLongOperation(MultiServersOperationsStrings.StartRelocateStorageServer);
			sw = Stopwatch.StartNew();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("start AttachSystemToCurrentSystem. currentStorageUrl: {0}, newRequestSender: {1}", currentStorageUrl, newRequestSender.ServerUrl));
			// The detached server's own config is read first. The old system at currentStorageUrl
			// is then attached into it, with the new server as the receiving side.
			var newFullConfig = newRequestSender.GetFullConfig();
			ConfiguratorStorageHelper.AttachSystemToCurrentSystem(
				currentStorageUrl, () => AuthInfo, newRequestSender, newFullConfig, waitDialog
				);
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("FINISH AttachSystemToCurrentSystem; time = {0}", sw.ElapsedMilliseconds));

			sw = Stopwatch.StartNew();
			// Uses the superuser credentials from the config. It tells every URL gathered above
			// that the storage is now newStorageUrl with id serverId.
			ConfiguratorStorageHelper.ModifyStorageOnServers(
				AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass), newStorageUrl, serverId, secServerUrls, AuthInfo,
				string.Format("MakeServerMain {0}", newRequestSender.ServerUrl), false
				);
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("FINISH ModifyStorageOnServers; time = {0}", sw.ElapsedMilliseconds));

			var waitText = MultiServersOperationsStrings.PreparingNewStorageServerForWork(serverToBeStorage.Name);
			waitDialog.StartLongOperation(waitText);

			sw = Stopwatch.StartNew();
			// The config's revision is replaced with the new storage's current one before the
			// save.
			config.RevId = newRequestSender.GetStorageConfigInfo().RevId;
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format("FINISH GetStorageConfigInfo; time = {0}", sw.ElapsedMilliseconds));

			sw = Stopwatch.StartNew();
			try
			{
				// A GardalorException, including the integrity failure that SaveConfig raises, is
				// shown to the user and ends the method without the final timing log. Other
				// exceptions propagate.
				SaveConfig(config);
			}
			catch (GardalorException ex)
			{
				userInteractiveService.ShowInfo(ex.Message);
				return;
			}
			
			sw.Stop();
			ConfigProviderUtils.MakeMainActionLogger.LogInfo(string.Format(
				"MakeServerMain. SaveConfig.RevId: {0}, time = {1}", config.RevId, sw.ElapsedMilliseconds));
		}

		/// <summary>
		/// Replaces storageUrl with the storage URL reported by the server at that address,
		/// resolves that storage's id, and asks this provider's server to create the storage with
		/// both values.
		/// </summary>
		public void MakeCurrentServerMainFromBackup(string storageUrl)
		{
			_actionLogger.LogInfo(string.Format("MakeCurrentServerMainFromBackup. storageUrl : {0}", storageUrl));

			var externalSender = new ConfigProviderRequestSender(storageUrl, AuthInfo);
			storageUrl = externalSender.GetStorageUrl(true);
			var storageId = TryGetServerId(storageUrl);
			_configProviderRequestSender.EmergencyCreateStorage(storageUrl, storageId);
		}

		/// <summary>
		/// Recovery when the storage is unavailable: this same server, reached at an external URL,
		/// becomes the storage. The config is then rewritten with that address and the change is
		/// pushed to every server.
		/// </summary>
		public void MakeCurrentServerMain(string externalCurrentServerUrl, IWaitDialog waitDialog)
		{
			waitDialog.StartLongOperation(MultiServersOperationsStrings.StartSystemRecovery);

			_actionLogger.LogInfo(string.Format("MakeCurrentServerMain (relocate storage). externalCurrentServerUrl : {0}", externalCurrentServerUrl));
			if (externalCurrentServerUrl.IsLocalHostOrLoopback())
			{
				throw new ConfigProviderLocalHostException(
					Localization.Strings.ConfigStorage.Errors.ErrorChangeIpLocal);
			}

			_actionLogger.LogInfo(string.Format("MakeCurrentServerMain. CheckServersAreEqual : {0} and {1}", externalCurrentServerUrl, this.ServerUrl));
			// должны указывать на один сервер, но не по имени, а по подписи
			ConfigProviderUtils.CheckServersAreEqual(externalCurrentServerUrl, this.ServerUrl);

			// уже включено основное хранилище
			if (ConfiguratorStorageHelper.IsStorageAvailable(_configProviderRequestSender))
			{
				// An available storage aborts the recovery with this exception, which carries the
				// "main server is on" text.
				throw new ConfigProviderException(
					Localization.Strings.Configurator.ConfigStorage.SuccessMainServerIsOn);
			}
			
			var externalSender = new ConfigProviderRequestSender(externalCurrentServerUrl, AuthInfo);

			// The id of this server, looked up through its external address, becomes the new
			// storage id.
			var storageId = TryGetServerId(externalCurrentServerUrl);
			_actionLogger.LogInfo(string.Format("MakeCurrentServerMain. new storageId : {0}", storageId));

			waitDialog.StartLongOperation(
							   MultiServersOperationsStrings.RelocatingStorageServer(externalCurrentServerUrl)
				);
			// Sent through the external sender, whereas MakeCurrentServerMainFromBackup sends the
			// same request through this provider's own sender.
			externalSender.EmergencyCreateStorage(externalCurrentServerUrl, storageId);

			waitDialog.StartLongOperation(MultiServersOperationsStrings.StartSystemRecovery);

			var newConfig = externalSender.GetFullConfig();
			// Superuser credentials from the freshly read config, used later for
			// ModifyStorageOnServers.
			var newAuthinfo = AuthInfo.CreateFromStrings(newConfig.SuperUser, newConfig.SuperPass);
			// Builds a multi-line list of the servers for the log only. It has no effect on the
			// result.
			var _s_servers = String.Format("\nMakeCurrentServerMain, Get new FullConfig, \nSERVERS: ({0}):", externalSender.ServerUrl);
			foreach (var server in newConfig.Servers)
			{
				var configServer = newConfig.GetServer(server.Id);
				_s_servers += String.Format("\n\tid: {0}, port: {1}, serverUrl: {2}, name: {3}", server.Id, configServer.Port, configServer.GetServerUrl(), configServer.Name);
			}
			_actionLogger.LogInfo(_s_servers);

			// First throws if the new storage id is not in the config. The storage entry's host
			// and port are then overwritten from the external URL.
			var newStorageServer = newConfig.Servers.First(a => a.Id == storageId);
			newStorageServer.Ip = externalCurrentServerUrl.GetHostFromUrl();
			newStorageServer.Port = externalCurrentServerUrl.GetPortFromUrl(8080);

			// переместить серверы, сохранить конфигурацию
			SaveConfig(newConfig);

			// Collected after the save, so the storage entry already carries its external address.
			var secServerUrls = new List<string>();
			secServerUrls.AddRange(newConfig.Servers.Select(secServer => secServer.GetServerUrl()));

			waitDialog.StartLongOperation(MultiServersOperationsStrings.StartSystemRecovery);

			_actionLogger.LogInfo(string.Format("MakeCurrentServerMain. ModifyStorageOnServers"));
			ConfiguratorStorageHelper.ModifyStorageOnServers(
				 newAuthinfo, externalCurrentServerUrl, storageId, secServerUrls, AuthInfo,
				 string.Format("MakeCurrentServerMain {0}", externalCurrentServerUrl), false);
		}

		/// <summary>
		/// Points servers at correctStorageUrl. The storage there must be reachable unless
		/// isRestoreStorage is set, and it must report fixedServerId as attached.
		/// </summary>
		public void TryFixServer(Guid fixedServerId, string correctStorageUrl, CommonConfig config, IWaitDialog waitDialog, bool isRestoreStorage = false)
		{
			_actionLogger.LogInfo(string.Format("TryFixServer. fixedServerId : {0}, correctStorageUrl: {1}", fixedServerId, correctStorageUrl));
			var externalSender = new ConfigProviderRequestSender(correctStorageUrl, AuthInfo);
			// теоретически это можно делать и при недоступном хранилище, но вся логика завязана на нём, поэтому запрещаем пользователю такие действия
			if (!ConfiguratorStorageHelper.IsStorageAvailable(externalSender) && !isRestoreStorage)
			{
				throw new ConfigProviderException(
					 Localization.Strings.Configurator.ConfigStorage.EhkIsDisconnect);				
			}

			var serverFound = externalSender.ReceiveServerAttachmentStatus(fixedServerId) == ServerAttachmentStatus.Attached;
			_actionLogger.LogInfo(string.Format("TryFixServer. serverFound : {0}", serverFound));
			if (!serverFound)
			{
				throw new ConfigProviderException(
					Localization.Strings.Configurator.ConfigStorage.WrongNewServerUrl);				
			}

			// True when no server in the caller's config has a URL equal, as an exact string, to
			// correctStorageUrl. A different spelling of the same host therefore also counts as
			// lost.
			var isStorageLost = config.Servers.All(server => server.Ip.BuildServerUrl(server.Port) != correctStorageUrl);
			_actionLogger.LogInfo(string.Format("TryFixServer. isStorageLost : {0}", isStorageLost));

			var storageId = externalSender.GetStorageId();
			var storageAuth = AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass);
			// Only one URL receives the storage info: the storage itself when it is lost,
			// otherwise this provider's server.
			var defaultUrlIfStorageLost = isStorageLost ? correctStorageUrl : ServerUrl;
			_actionLogger.LogInfo(string.Format("TryFixServer. serverUrlToSpecifyStorage : {0}", defaultUrlIfStorageLost));
			ConfiguratorStorageHelper.ModifyStorageOnServers(
				 storageAuth, correctStorageUrl, storageId, new List<string> { defaultUrlIfStorageLost }, AuthInfo,
				 string.Format("TryFixServer {0}", ServerUrl), false);

			if (isStorageLost)
			{
				_actionLogger.LogInfo(string.Format("TryFixServer. SaveServerIp. storageId : {0}, newUrl: {1}", storageId, correctStorageUrl));
				// A provider opened on the storage with superuser credentials saves the storage's
				// own host. Because serverId equals the storage id there, SaveServerIp also pushes
				// the new address to all servers in the config.
				var externalConfigProvider = new AdvancedConfigProvider(correctStorageUrl, storageAuth);
				externalConfigProvider.SaveServerIp(storageId, correctStorageUrl.GetHostFromUrl(), config, waitDialog);
			}
		}

		/// <summary>
		/// Получить мini-информации о нескольких областях конфигурации, таких как,
		/// идентификатор, версия конфигурации при доступе по http.
		/// </summary>
		public CommonConfigInfo GetSingleServerCommonConfigInfo()
		{
			return _configProviderRequestSender.GetSingleServerCommonConfigInfo();
		}

		public void SaveConfig(CommonConfig commonConfig)
		{
			if (commonConfig == null)
			{
				throw new ConfigProviderNullableException("commonConfig");
			}

				// Repairable inconsistencies are fixed in place on the passed object; anything
				// unrepairable becomes an GardalorException carrying the original as inner
				// exception.
				try
				{
					commonConfig.CheckConfigIntegrityAndFixIfCan();
				}
				catch (Exception e)
				{
					CommonConfig.CommonConfigLogger.LogException(e, "Нарушение целостности конфигурации.");
					throw new GardalorException(Localization.Strings.Configurator.CommonConfigEditor.CheckingConfigIntegrityError, e);
				}

			// Sent only after the integrity check passes, so the object that is sent may already
			// hold the in-place repairs.
			_configProviderRequestSender.SaveConfig(commonConfig);
		}

		/// <summary>
		/// Сохраняет изображение плана на сервере.
		/// </summary>
		public void SavePlan(byte[] imageArray, Guid planId)
		{
			_configProviderRequestSender.SavePlan(imageArray, planId);
		}

		/// <summary>
		/// Отключить сервер
		/// </summary>
		/// <param name="serverId">The server id.</param>
		public void DetachServer(Guid serverId, IWaitDialog waitDialog)
		{
			var sw = Stopwatch.StartNew();
			ConfigProviderUtils.UnbindActionLogger.LogInfo("DetachServer start GetStorageId");
			// The storage id is the one the server reports, not the one from any local config
			// copy.
			if (_configProviderRequestSender.GetStorageId() == serverId)
			{
				throw new ConfigProviderRemovingMainServerException(
					Localization.Strings.ConfigStorage.ConfigApi.ErrorRemoveMain);
			}
			sw.Stop();
			ConfigProviderUtils.UnbindActionLogger.LogInfo(string.Format("DetachServer finish GetStorageId: {0}", sw.ElapsedMilliseconds));

			waitDialog.StartLongOperation(MultiServersOperationsStrings.DetachingServer);
			sw = Stopwatch.StartNew();
			ConfigProviderUtils.UnbindActionLogger.LogInfo("start DetachServer");
			// Nothing here checks that serverId is in a config; the server alone decides what
			// happens to an unknown id.
			_configProviderRequestSender.DetachServer(serverId);
			sw.Stop();
			ConfigProviderUtils.UnbindActionLogger.LogInfo(string.Format("finish DetachServer: {0}", sw.ElapsedMilliseconds));
		}

		/// <summary>
		/// Сохраняет IP адрес сервера.
		/// </summary>
		/// <param name="serverId">Идентификатор сервера</param>
		/// <param name="newServerHostName">Новый хост сервера</param>
		/// <param name="config">Конфигурация системы</param>
		/// <param name="waitDialog">Окно для отображения процесса операции IP сервера</param>
		public void SaveServerIp(Guid serverId, string newServerHostName, CommonConfig config, IWaitDialog waitDialog)
		{
			waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

			CheckParamsToChangeServerIp(serverId, newServerHostName, config);
			var server = config.Servers.First(a => a.Id == serverId);
			var storageId = _configProviderRequestSender.GetStorageId();
			// Built with the server's current port from the config, since only the host changes
			// here.
			var newServerUrl = newServerHostName.BuildServerUrl(server.Port);
			var isServerQueriedHttpServiceIsStorage = storageId == serverId; 
			if (isServerQueriedHttpServiceIsStorage)
			{
				// When the changed server is the storage, CheckServerIdOnAddress tests the new
				// address against the storage id before anything is saved.
				ConfigProviderUtils.CheckServerIdOnAddress(newServerUrl, storageId);
			}

			var waitText = MultiServersOperationsStrings.SetServerIp(server.Name, newServerHostName);

			waitDialog.StartLongOperation(waitText);
			_configProviderRequestSender.SaveServerIp(serverId, newServerHostName);

			// Pushes the new address to the other servers only when the changed server is the
			// storage.
			ModifyStorageOnServersIfNeeded(serverId, config, newServerUrl, isServerQueriedHttpServiceIsStorage, storageId);
		}

		/// <summary>
		/// Сохранить порт сервера
		/// </summary>
		public void SaveServerPort(Guid changedServerId, int changedPort, CommonConfig config, IWaitDialog waitDialog)
		{
			waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

			if (changedPort <= 0)
			{
				throw new ConfigProviderWrongPortException(
					Localization.Strings.ConfigStorage.ConfigApi.ErrorPrtNegative);
			}

			// The storage's port may change only in a single-server config; with one server the
			// storage lookup is skipped entirely.
			if (config.ServersCount > 1)
			{
				var storageId = _configProviderRequestSender.GetStorageId();
				if (changedServerId.Equals(storageId))
				{
					throw new ConfigProviderStoragePortException(
							Localization.Strings.ConfigStorage.ConfigApi.ErrorChangeStoragePort);
				}
			}

			// This method does not call CheckParamsToChangeServerIp, so an unknown id surfaces
			// here as InvalidOperationException from First.
			var waitText = MultiServersOperationsStrings.SetServerPort(config.Servers.First(a => a.Id == changedServerId).Name,
				changedPort);

			waitDialog.StartLongOperation(waitText);
			_configProviderRequestSender.SaveServerPort(changedServerId, changedPort);
		}

		/// <summary>
		/// The IP and the port are saved by two separate requests in that order, so a failed port
		/// save leaves the new IP already stored.
		/// </summary>
		public void SaveServerIpAndPort(Guid serverId, string newServerHostName, int changedPort, CommonConfig config, IWaitDialog waitDialog)
		{
			waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

			CheckParamsToChangeServerIp(serverId, newServerHostName, config);
			if (changedPort <= 0)
			{
				throw new ConfigProviderWrongPortException(
					Localization.Strings.ConfigStorage.ConfigApi.ErrorPrtNegative);
			}

			var storageId = _configProviderRequestSender.GetStorageId();
			var server = config.Servers.First(a => a.Id == serverId);
			var isServerQueriedHttpServiceIsStorage = storageId == serverId;
			// Combines the new host with the old port for the identity check. For a storage in a
			// multi-server config the two ports must be equal anyway.
			var newServerUrl = newServerHostName.BuildServerUrl(server.Port);
			if (isServerQueriedHttpServiceIsStorage)
			{
				if (config.ServersCount > 1 && server.Port != changedPort)
				{
					throw new ConfigProviderStoragePortException(
							Localization.Strings.ConfigStorage.ConfigApi.ErrorChangeStoragePort);
				}
				ConfigProviderUtils.CheckServerIdOnAddress(newServerUrl, storageId);
			}

			var waitText = MultiServersOperationsStrings.SetServerIp(server.Name, newServerHostName);
			waitDialog.StartLongOperation(waitText);
			_configProviderRequestSender.SaveServerIp(serverId, newServerHostName);

			waitText = MultiServersOperationsStrings.SetServerPort(server.Name, changedPort);
			waitDialog.StartLongOperation(waitText);
			_configProviderRequestSender.SaveServerPort(serverId, changedPort);

			// The URL pushed to the other servers combines the new host with the changed port.
			var newUrl = newServerHostName.BuildServerUrl(changedPort);
			ModifyStorageOnServersIfNeeded(serverId, config, newUrl, isServerQueriedHttpServiceIsStorage, storageId);
		}

		/// <summary>
		/// Does nothing unless isStorage is true. Otherwise it lists every non-storage server plus
		/// the storage's new URL, which takes the place of its old one. For example, with A as the
		/// storage and B and C as the others, the list is B, C, then A's new URL.
		/// </summary>
		private void ModifyStorageOnServersIfNeeded(Guid serverId, CommonConfig config, string newServerUrl, bool isStorage, Guid storageId)
		{
			if (!isStorage)
			{
				return;
			}
			var urls = new List<string>();
			foreach (var sec in config.Servers)
			{
				if (sec.Id != storageId)
				{
					urls.Add(sec.GetServerUrl());
				}
			}
			urls.Add(newServerUrl);
			ConfiguratorStorageHelper.ModifyStorageOnServers(
				AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass), newServerUrl, serverId, urls, AuthInfo,
				string.Format("SaveServerIp {0}", ServerUrl), false);
		}
		#endregion

		public TimedServersConnectionsInfo GetTimedServersConnectionsInfo()
		{
			return _configProviderRequestSender.GetTimedServersConnectionsInfo();
		}

		public StorageStatus GetStorageStatus()
		{
			return _configProviderRequestSender.GetStorageStatus();
		}

		/// <summary>
		/// Получает идентификатор сервера по его адресу.
		/// </summary>
		private Guid TryGetServerId(string serverUrl)
		{
			// Asks the given URL directly, without going through either request sender. A null
			// reply becomes ConfigStorageException.
			var serverInfo = (ServerInfo)ServerRequestSender.Send(new ServerInfoRequest(serverUrl));
			if (serverInfo == null)
			{
				throw new ConfigStorageException(
						string.Format(Localization.Strings.Configurator.ConfigStorage.CantFindServer, serverUrl));
			}
			return serverInfo.ServerId;
		}

		/// <summary>
		/// Rejects host names that Uri.CheckHostName cannot classify, such as an empty string. It
		/// also rejects loopback hosts and any name containing "localhost", so "mylocalhost.lan"
		/// fails too. Finally the server id must be present in the config.
		/// </summary>
		private void CheckParamsToChangeServerIp(Guid serverId, string newServerHostName, CommonConfig config)
		{
			if (Uri.CheckHostName(newServerHostName) == UriHostNameType.Unknown)
			{
				throw new ConfigProviderLocalHostException(
						Localization.Strings.ConfigStorage.Errors.ErrorChangeIp);
			}
			if (newServerHostName.IsLocalHostOrLoopback())
			{
				throw new ConfigProviderLocalHostException(
						Localization.Strings.ConfigStorage.Errors.ErrorChangeIpLocal);
			}
			if (newServerHostName.Contains("localhost"))
			{
				throw new ConfigProviderLocalHostException(
						 Localization.Strings.ConfigStorage.Errors.ErrorChangeIpLocal);
			}

			if (config.Servers.FirstOrDefault(a => a.Id == serverId) == null)
			{
				throw new ConfigProviderSaveConfigurationException(
					 Localization.Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
			}
		}

		/// <summary>
		/// Both explicit interface members forward to the base class implementations, not to the
		/// request sender.
		/// </summary>
		Guid IAdvancedConfigProvider.GetStorageId()
		{
			return base.GetStorageId();
		}

		string IAdvancedConfigProvider.GetStorageUrl(bool logOriginalException)
		{
			return base.GetStorageUrl(logOriginalException);
		}
	}

	/// <summary>
	/// Progress texts for the wait dialog. Static fields read their localized strings once, when
	/// the type is initialized, while the methods format on every call.
	/// </summary>
	static class MultiServersOperationsStrings
	{
		public static string CheckIntegrity = Localization.Strings.Configurator.ConfigStorage.Text1;
		public static string StartSystemRecovery = Localization.Strings.Configurator.ConfigStorage.Text2;
		public static string DetachingServer = Localization.Strings.Configurator.ConfigStorage.Text3;
		public static string PlanSaving = Localization.Strings.Configurator.ConfigStorage.Text4;
		public static string SaveConfig = Localization.Strings.Configurator.ConfigStorage.Text5;
		public static string GetSystemIntegrityInfo = Localization.Strings.Configurator.ConfigStorage.Text6;
		public static string PrepareServerForBeStorage = Localization.Strings.Configurator.ConfigStorage.Text7;
		public static string StartRelocateStorageServer = Localization.Strings.Configurator.ConfigStorage.Text8;

		public static string RelocatingStorageServer(string serverName)
		{
			return string.Format(Localization.Strings.Configurator.ConfigStorage.Text9, serverName);
		}

		public static string PreparingNewStorageServerForWork(string serverName)
		{
			return string.Format(Localization.Strings.Configurator.ConfigStorage.Text10, serverName);
		}

		public static string SetServerPort(string serverName, int changedPort)
		{
			// The port is placeholder {0} and the name is {1}, the reverse of the parameter order.
			return string.Format(Localization.Strings.Configurator.ConfigStorage.Text11, changedPort, serverName);
		}

		public static string SetServerIp(string serverName, string newIp)
		{
			// The new IP is placeholder {0} and the name is {1}.
			return string.Format(Localization.Strings.Configurator.ConfigStorage.Text12, newIp, serverName);
		}

		public static string AttachingSystem(string addedServerName)
		{
			return string.Format(Localization.Strings.Configurator.ConfigStorage.Text13, addedServerName);
		}

		public static string GetSystemInfoByServer(string addedServerName)
		{
			return string.Format(Localization.Strings.Configurator.ConfigStorage.Text14, addedServerName);
		}

		public static string SendStorageInfoToCurrentServer = Localization.Strings.Configurator.ConfigStorage.Text15;
		public static string GetAuthData = Localization.Strings.Configurator.ConfigStorage.Text16;
	}
}
