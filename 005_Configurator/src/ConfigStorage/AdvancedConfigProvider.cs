using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using Localization;
using Gardalor.Util;


namespace Configurator.ConfigStorage
{
    /// <summary>
    /// Класс, обертывающий провайдер конфигурации, и содержащий функционал,
    /// для работы с конфигурацией в режиме администрирования.
    /// </summary>
    public class AdvancedConfigProvider : ConfigProvider
    {
        /// <summary>
        /// Only this sender is used for requests in this class; the base provider is built from the
        /// same URL, login and timeout, so both talk to the same server.
        /// </summary>
        private readonly ConfigProviderRequestSender _configProviderRequestSender;
        /// <summary>
        /// Multi-server actions log to their own named logger so that a move of the store can be
        /// traced step by step.
        /// </summary>
        private readonly IMcLogger _actionLogger = Logs.CreateLogger("MultiServerActions");

        /// <summary>
        /// Инициализация обертывающего провайдера конфигурации.
        /// </summary>
        /// <param name="serverUrl">Серевер, с которого получают конфигурацию.</param>
        /// <param name="authInfo">Логин пользователя на сервере serverUrl.</param>
        /// <param name="timeoutMs">Таймаут запросов на получение кофнигурации.</param>
        public AdvancedConfigProvider(string serverUrl, AuthInfo authInfo, int timeoutMs = 60000)
            : base(serverUrl, authInfo, timeoutMs)
        {
            _configProviderRequestSender = new ConfigProviderRequestSender(serverUrl, authInfo, timeoutMs);
        }

        /// <summary>
        /// Получить всю конфигурацию системы целиком (конфигурация, кроме морд, отчетов и т.д.)
        /// </summary>
        /// <returns>Конфигурация, из хранилища конфигурации.</returns>
        public CommonConfig GetFullConfig()
        {
            return _configProviderRequestSender.GetFullConfig();
        }

        /// <summary>
        /// Присоединить подключенную систему к текущей. Предварительно нужно сделать backup текущей системы и установить ПО на вторую машину.
        /// </summary>
        /// <param name="attachableServerUrl">URL присоединяемого сервера</param>
        /// <param name="getAttachableAuthInfo">Метод запроса приглашения для подключения к добавляемой системе</param>
        public void AttachSystemToCurrentSystem(string attachableServerUrl, Func<AuthInfo> getAttachableAuthInfo)
        {
            ConfigProviderUtils.AttachSystemToCurrentSystem(attachableServerUrl, getAttachableAuthInfo, _configProviderRequestSender);
        }

        /// <summary>
        /// Проверить и исправить текущую систему, если она указала на localhost хранилище конфигурации.
        /// </summary>
        /// <returns>Возвращает true, если введен локальный IP. Иначе, если "случайно" попробовать
        /// исправить серверы, на которых есть хранилище, и текущий ввел IP, метод вернет false.</returns>
        public bool CheckCurrentSystemOnLocalAddress()
        {
            // Any failure is logged and turned into false, so the caller gets a yes/no answer
            // instead of an exception.
            try
            {
                ConfigProviderUtils.CheckAndFixStorageLocalHost(_configProviderRequestSender.ServerUrl, _configProviderRequestSender.AuthInfo, true);
                return true;
            }
            catch (Exception exc)
            {
                Logs.HandledException(exc, "Ошибка при проверки текущей системы на локальный адрес хранилища");

                return false;
            }
        }

        /// <summary>
        /// Сохранить конфигурацию. В конфигурацию включается версия, и сравнивается с хранящейся в БД. 
        /// Если версии не совпадают, сохранение конфигурации откатывается с ошибкой о том, что конфигурация устарела.
        /// </summary>
        /// <param name="commonConfig">Новая конфигурация.</param>
        public void SaveConfig(CommonConfig commonConfig)
        {
            // Checked here so that a null config fails before any request is sent to the store.
            if (commonConfig == null)
                throw new ConfigProviderNullableException("commonConfig");
            _configProviderRequestSender.SaveConfig(commonConfig);
        }


        /// <summary>
        /// Изменить основной сервер
        /// </summary>
        /// <param name="serverId">Идентификатор сервера, который станет основным</param>
        public void MakeServerMain(Guid serverId)
        {
            _actionLogger.LogInfo($"MakeServerMain (из конфигуратора): {serverId}");

            var config = _configProviderRequestSender.GetFullConfig();

            // Addresses are captured before the store moves, because every one of these servers
            // must later be told about the new store.
            List<string> oldServerUrls = new List<string>();
            oldServerUrls.AddRange(config.Servers.Select(secServer => secServer.GetServerUrl()));

            //URL сервера, который должен стать хранилищем
            var canBeStorageServerUrl = config.Servers.First(a => a.Id == serverId).GetServerUrl();

            _actionLogger.LogInfo($"MakeServerMain. try get newStorageUrl from config: {canBeStorageServerUrl}");

            // A localhost address would be meaningless to the other servers, so the new main
            // server must be known by a reachable address.
            if (canBeStorageServerUrl.UrlIsLocalHost())
                throw new ConfigStorageException(string.Format(Strings.Configurator.ConfigStorage.NeedChangeLocalIp, canBeStorageServerUrl));

            //Сначала мы получаем ссылку на хранилище, мы не можем получить ссылку на хранилище не из хранилища
            string currentStorageUrl = _configProviderRequestSender.GetStorageUrl(true);
            // The current store address is read before anything is detached, because after
            // detaching it can no longer be asked for.
            _actionLogger.LogInfo($"MakeServerMain. currentStorageUrl: {currentStorageUrl}");

            //Только после этого мы подключаемся к серверу, кторый станет хранилищем
            TryGetServerId(canBeStorageServerUrl);

            // The new sender talks to the server that will hold the store, with the same login and
            // a fixed 60 s timeout.
            var newRequestSender = new ConfigProviderRequestSender(canBeStorageServerUrl, AuthInfo, 60000);

            _actionLogger.LogInfo($"MakeServerMain. DetachServer: {serverId}");

            // Detaching first gives the server its own standalone config, so it can then take the
            // rest of the system in as attached.
            DetachServer(serverId);

            _actionLogger.LogInfo($"MakeServerMain. CheckServerWasDetachedFromSystem: {newRequestSender.ServerUrl}");

            // This check must pass before attaching, or the server would still belong to the old
            // system.
            ConfigProviderUtils.CheckServerWasDetachedFromSystem(newRequestSender);

            _actionLogger.LogInfo($"MakeServerMain. AttachSystemToCurrentSystem. currentStorageUrl: {currentStorageUrl}, newRequestSender: {newRequestSender.ServerUrl}");

            // The old system is attached to the new main server, which takes in its servers and
            // config.
            ConfigProviderUtils.AttachSystemToCurrentSystem(currentStorageUrl, () => AuthInfo, newRequestSender);

            _actionLogger.LogInfo($"MakeServerMain. ModifyStorageOnServers");

            // The super user from the old config is used so that every server in the old list can
            // be switched to the new store.
            ConfigProviderUtils.ModifyStorageOnServers(AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass), canBeStorageServerUrl, serverId,
                oldServerUrls, AuthInfo, $"MakeServerMain {newRequestSender.ServerUrl}", false);

            // The new store has its own revision, so the old config takes that RevId; without it
            // SaveConfig would be refused as outdated.
            config.RevId = newRequestSender.GetFullConfig().RevId;

            _actionLogger.LogInfo($"MakeServerMain. SaveConfig.RevId: {config.RevId}");

            SaveConfig(config);

            _actionLogger.LogInfo($"MakeServerMain. WaitSyncIfPossible");

            // Runs last, after the config is saved, so the wait covers the final state.
            ConfigProviderUtils.WaitSyncIfPossible(AuthInfo, canBeStorageServerUrl, _configProviderRequestSender);
        }

        /// <summary>
        /// Сделать текущую систему основной, если хранилище погибло, и МК, раскидывающий информацию по хранилищу, запущен.
        /// </summary>
        /// <param name="storageUrl">Недоступный IP хранилища</param>
        public void MakeCurrentServerMainFromBackup(string storageUrl)
        {
            _actionLogger.LogInfo($"MakeCurrentServerMainFromBackup. storageUrl : {storageUrl}");
            // The sender is built from the address passed in, but the store address it reports
            // replaces that argument below.
            var externalRequestSender = new ConfigProviderRequestSender(storageUrl, AuthInfo, 60000);

            //Сначала мы получаем ссылку на хранилище, мы не можем получить ссылку на хранилище не из хранилища
            storageUrl = externalRequestSender.GetStorageUrl(true);

            //Только после этого мы подключаемся к серверу, кторый станет хранилищем
            var storageId = TryGetServerId(storageUrl);

            // The store is created again on the server that has that id, from the current server's
            // side.
            _configProviderRequestSender.EmergencyCreateStorage(storageUrl, storageId);
        }

        /// <summary>
        /// Сделать текущую систему основной. 
        /// Положить текущую конфигурацию на хранилище и зарегистрировать его на всех серверах. 
        /// Если на внешнем сервере есть хранилище конфигурации, берётся его конфигурация 
        /// и приводится в работу текущая система (меняется хранилище и его ip в текущей конфигурации).
        /// </summary>
        /// <param name="externalCurrentServerUrl">
        /// URL-адрес ресурса, посредством которого будет достигнута основная система, 
        /// если эта система еще не основная. 
        /// Формат: [http://]localServer_IP(:port).
        /// </param>
        public void MakeCurrentServerMain(string externalCurrentServerUrl)
        {
            // Order below: reject localhost, check the store is the current server, refuse if the
            // store already answers, then move the store and tell all servers.
            _actionLogger.LogInfo($"MakeCurrentServerMain (relocate storage). externalCurrentServerUrl : {externalCurrentServerUrl}");

            //Проверяем, изменился ли предполагаемый основной сервер на localhost
            if (externalCurrentServerUrl.UrlIsLocalHost())
                throw new ConfigProviderLocalHostException(Strings.ConfigStorage.Errors.ErrorChangeIpLocal);

            _actionLogger.LogInfo($"MakeCurrentServerMain. CheckServersAreEqual : {externalCurrentServerUrl} and {ServerUrl}");

            //Можно делать main только с текущего хранилища, поэтому сначала проверим работу с ним
            ConfigProviderUtils.CheckServersAreEqual(externalCurrentServerUrl, ServerUrl);

            //Теперь из разных сервисов проверяем доступность хранилища
            if (ConfigProviderUtils.IsStorageAvailable(_configProviderRequestSender))
            {
                // A config that loads means the store works, so the method stops with a message;
                // only the licence (guest mode) error lets it go on to the move.
                try
                {
                    //И в данном случае получаем конфигурацию
                    GetFullConfig();

                    //Получили конфигурацию - значит все хорошо, сделать текущий сервер основным нельзя,
                    //  т.к. для начала работы требуется получения конфигурации
                    throw new ConfigProviderException(Strings.Configurator.ConfigStorage.SuccessMainServerIsOn);
                }
                catch (ConfigProviderLicenceException)
                {
                    //Получили информацию, что система работает в гостевом режиме, ищем внешнее хранилище
                }
            }

            //Только после этого мы подключаемся к серверу, кторый станет хранилищем
            var externalRequestSender = new ConfigProviderRequestSender(externalCurrentServerUrl, AuthInfo, 60000);
            // The id is asked from the external address itself, so it names the server that will
            // hold the store.
            var storageId = TryGetServerId(externalCurrentServerUrl);

            _actionLogger.LogInfo($"MakeCurrentServerMain. new storageId : {storageId}");

            //Перемещаем хранилище (однако все серверы будут теперь "недоступны", и текущий будет недоступным для нашего сервиса
            externalRequestSender.EmergencyCreateStorage(externalCurrentServerUrl, storageId);

            //После этого подключаемся к серверу и получаем конфигурацию с него
            var newConfig = externalRequestSender.GetFullConfig();

            // Builds one log entry listing every server in the new config before its addresses are
            // changed.
            string str = "";

            str += $"\nMakeCurrentServerMain, Get new FullConfig, \nСЕРВЕРА ({externalRequestSender.ServerUrl}):";

            foreach (var server in newConfig.Servers)
            {
                var serverFromConfig = newConfig.GetServer(server.Id);
                str += $"\n\tid: {server.Id}, port: {serverFromConfig.Port}, serverUrl: {serverFromConfig.GetServerUrl()}, name: {serverFromConfig.Name}";
            }

            _actionLogger.LogInfo(str);

            //Обновляем IP-адрес только сервера, который будет хранилищем, в конфигурации, т.к. есть опасность
            newConfig.Servers.First(a => a.Id == storageId).Ip = UrlHelper.GetHostFromUrl(externalCurrentServerUrl);
            newConfig.Servers.First(a => a.Id == storageId).Port = UrlHelper.GetPortFromUrl(externalCurrentServerUrl, 8080);

            // Read after the store's address is updated, so the list holds the new address for the
            // store server.
            List<string> oldServerUrls = new List<string>();
            oldServerUrls.AddRange(newConfig.Servers.Select(secServer => secServer.GetServerUrl()));

            //Записываем в конфигурацию хранилище и у всех серверов
            _actionLogger.LogInfo($"MakeCurrentServerMain. ModifyStorageOnServers");

            ConfigProviderUtils.ModifyStorageOnServers(AuthInfo.CreateFromStrings(newConfig.SuperUser, newConfig.SuperPass), externalCurrentServerUrl, storageId,
                oldServerUrls, AuthInfo, $"MakeCurrentServerMain {externalCurrentServerUrl}", false);

            _actionLogger.LogInfo($"MakeCurrentServerMain. SaveConfig");

            //Сохраняем конфигурацию, чтобы синхронизировать пароли и логины
            externalRequestSender.SaveConfig(newConfig);

            _actionLogger.LogInfo($"MakeCurrentServerMain. WaitSyncIfPossible");

            // Waits through the current server's sender, not the external one.
            ConfigProviderUtils.WaitSyncIfPossible(AuthInfo, externalCurrentServerUrl, _configProviderRequestSender);
        }

        /// <summary>
        /// Попытка исправить сервер
        /// </summary>
        /// <param name="fixedServerId">Идентификатор ремонтируемого сервера</param>
        /// <param name="correctStorageUrl">Адрес правильного хранилища</param>
        /// <param name="throwExc">Признак пререывания метода если одна  из систем не доступна</param>
        public void TryFixServer(Guid fixedServerId, string correctStorageUrl, bool throwExc = false)
        {
            _actionLogger.LogInfo($"TryFixServer. fixedServerId : {fixedServerId}, correctStorageUrl: {correctStorageUrl}");

            // All reads in this method go to the correct store, not to the server being fixed.
            var newStorageSender = new ConfigProviderRequestSender(correctStorageUrl, AuthInfo, 60000);

            if (!ConfigProviderUtils.IsStorageAvailable(newStorageSender))
                throw new ConfigProviderException(Strings.Configurator.ConfigStorage.EhkIsDisconnect);

            var config = newStorageSender.GetFullConfig();

            // The server to fix must already be listed in the correct store's config, or there is
            // nothing to point it at.
            var serverFound = config.Servers.Any(secServer => secServer.Id == fixedServerId);

            _actionLogger.LogInfo($"TryFixServer. serverFound : {serverFound}");

            if (!serverFound)
                throw new ConfigProviderException(Strings.Configurator.ConfigStorage.WrongNewServerUrl);

            //Проверяем, есть ли переход хранилища (не сработает, если мы ремонтируем более адек сервер, но без хранилища)
            // или среди списка адресов наших серверов есть адрес правильного хранилища
            var isStorageLost = config.Servers.All(server => server.Ip.BackToLocalHost() + ":" + server.Port != correctStorageUrl);

            // True when no server in the config has the correct store's address as "ip:port"; the
            // address must match exactly, scheme included.
            _actionLogger.LogInfo($"TryFixServer. isStorageLost : {isStorageLost}");

            var storageId = newStorageSender.GetStorageId();
            var superAuth = AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass);

            //Серверу с правильным хранилищем или серверу неправильного хранилища на исправляемом сервере передаем инфу о новом хранилище
            var serverUrlToSpecifyStorage = isStorageLost ? correctStorageUrl : ServerUrl;

            // Only one server gets the store address: the correct store's own address if it was
            // lost, else this server's.
            _actionLogger.LogInfo($"TryFixServer. serverUrlToSpecifyStorage : {serverUrlToSpecifyStorage}");

            //Записываем в настройки адрес серверного пк на них
            ConfigProviderUtils.ModifyStorageOnServers(
                superAuth,
                correctStorageUrl,
                storageId,
                new List<string> { serverUrlToSpecifyStorage },
                AuthInfo,
                $"TryFixServer {ServerUrl}",
                throwExc);

            // If the store's address was found in the config, nothing more needs saving.
            if (!isStorageLost)
                return;

            //Записываем в конфигурацию новое хранилище и его IP-адрес
            _actionLogger.LogInfo($"TryFixServer. SaveServerIp. storageId : {storageId}, newUrl: {correctStorageUrl}");

            // A new provider logged in as the super user, on the correct store, writes the store's
            // new IP into the config.
            var superConfigProvider = new AdvancedConfigProvider(correctStorageUrl, superAuth);

            superConfigProvider.SaveServerIp(storageId, UrlHelper.GetHostFromUrl(correctStorageUrl));
        }

        /// <summary>
        /// Получить общую информацию о конфигурации с одиночного сервера.
        /// </summary>
        /// <returns>Общая информация о конфигурации сервера.</returns>
        public CommonConfigInfo GetSingleServerCommonConfigInfo()
        {
            return _configProviderRequestSender.GetSingleServerCommonConfigInfo();
        }

        /// <summary>
        /// Получить общую информацию о конфигурации с основного сервера-резервной копии.
        /// </summary>
        /// <returns>Общая информация о конфигурации с основного сервера-резервной копии.</returns>
        public CommonConfigInfo GetMultiServerBackupCommonConfigInfo()
        {
            return _configProviderRequestSender.GetMultiServerBackupCommonConfigInfo();
        }

        /// <summary>
        /// Удалить сервер из списка серверов конфигурации.
        /// </summary>
        /// <param name="serverId">Идентификатор удаляемого сервера.</param>
        /// <exception cref="ConfigProviderRemovingMainServerException">Ошибка удаления сервера, являющегося основным</exception>
        public void DetachServer(Guid serverId)
        {
            //Проверить не идет ли попытка удаления сервера на котором расположен сторадж
            if (_configProviderRequestSender.GetStorageId() == serverId)
                throw new ConfigProviderRemovingMainServerException(Strings.ConfigStorage.ConfigApi.ErrorRemoveMain);
            _configProviderRequestSender.DetachServer(serverId);
        }

        /// <summary>
        /// Изменить имя сервера
        /// </summary>
        /// <param name="serverId">Идентификатор сервера</param>
        /// <param name="newServerHostName">New name or IP address of the server</param>
        public void SaveServerIp(Guid serverId, string newServerHostName)
        {
            // Checks run in this order: host format, local address, then any text containing
            // "localhost".
            if (Uri.CheckHostName(newServerHostName) == UriHostNameType.Unknown)
                throw new ConfigProviderLocalHostException(Strings.ConfigStorage.Errors.ErrorChangeIp);

            if (newServerHostName.UrlIsLocalHost())
                throw new ConfigProviderLocalHostException(Strings.ConfigStorage.Errors.ErrorChangeIpLocal);

            if (newServerHostName.Contains("localhost"))
                throw new ConfigProviderLocalHostException(Strings.ConfigStorage.Errors.ErrorChangeIpLocal);

            var commonConfig = _configProviderRequestSender.GetFullConfig();
            var server = commonConfig.Servers.FirstOrDefault(a => a.Id == serverId);

            if (server == null)
                throw new ConfigProviderSaveConfigurationException(Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);

            var storageId = _configProviderRequestSender.GetStorageId();
            var newServerUrl = $"{newServerHostName.BackToLocalHost()}:{server.Port}";
            var isStorage = storageId == serverId;

            // When the store moves, the new address must really answer with the store's id before
            // it is saved.
            if (isStorage)
            {
                ConfigProviderUtils.CheckServerIdOnAddress(newServerUrl, storageId);
            }

            // The IP is saved before the servers are told, and the address list below still holds
            // the old addresses read above.
            _configProviderRequestSender.SaveServerIp(serverId, newServerHostName);

            //Если сервер имеет роль хранилища - оповещаем все сервера о новом хранилище
            if (isStorage)
            {
                // The old addresses are used, because the servers are still reachable there.
                var oldServerUrls = commonConfig.Servers.Select(secServer => secServer.GetServerUrl()).ToList();
                var superAuth = AuthInfo.CreateFromStrings(commonConfig.SuperUser, commonConfig.SuperPass);

                ConfigProviderUtils.ModifyStorageOnServers(
                    superAuth,
                    newServerUrl,
                    serverId,
                    oldServerUrls,
                    AuthInfo,
                    $"SaveServerIp {ServerUrl}",
                    false);
            }
        }

        /// <summary>
        /// Changes a server's port; the port must be above zero.
        /// </summary>
        public void SaveServerPort(Guid changedServerId, int changedPort)
        {
            if (changedPort <= 0)
                throw new ConfigProviderWrongPortException(Strings.ConfigStorage.ConfigApi.ErrorPrtNegative);

            // In a multi-server system the store's port is refused; with one server any server's
            // port may change.
            if (_configProviderRequestSender.GetFullConfig().ServersCount > 1)
            {
                var storageId = _configProviderRequestSender.GetStorageId();
                if (changedServerId.Equals(storageId))
                {
                    throw new ConfigProviderStoragePortException(
                        Strings.ConfigStorage.ConfigApi.ErrorChangeStoragePort);
                }
            }

            _configProviderRequestSender.SaveServerPort(changedServerId, changedPort);
        }

        /// <summary>
        /// Returns connection info for the servers, read from the connected server.
        /// </summary>
        public TimedServersConnectionsInfo GetTimedServersConnectionsInfo()
        {
            return _configProviderRequestSender.GetTimedServersConnectionsInfo();
        }

        /// <summary>
        /// Returns the store's status as reported by the connected server.
        /// </summary>
        public StorageStatus GetStorageStatus()
        {
            return _configProviderRequestSender.GetStorageStatus();
        }

        /// <summary>
        /// Получить идентификатор сервера по его адресу.
        /// </summary>
        private Guid TryGetServerId(string serverUrl)
        {
            // Asks the server at this address for its info; a null reply is turned into a "server
            // not found" error.
            var serverInfoRequest = new ServerInfoRequest(serverUrl);
            var serverInfo = (ServerInfo)serverInfoRequest.GetResponse();

            if (serverInfo == null)
                throw new ConfigStorageException(string.Format(Strings.Configurator.ConfigStorage.CantFindServer, serverUrl));

            return serverInfo.ServerId;
        }

        /// <summary>
        /// Сохранение плана.
        /// </summary>
        /// <param name="imageArray">План в виде массива байт.</param>
        /// <param name="planId">Идентификатор плана</param>
        public void SavePlan(byte[] imageArray, Guid planId)
        {
            _configProviderRequestSender.SavePlan(imageArray, planId);
        }
    }
}
