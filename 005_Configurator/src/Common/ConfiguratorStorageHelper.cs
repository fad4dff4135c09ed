/*
 * Joins a second server system to the current one, and keeps each server's record of where the
 * configuration storage lives pointing at a non-localhost address. AttachSystemToCurrentSystem is
 * the entry point. It repairs the current storage address, runs the pre-checks and asks the user
 * for credentials on the attachable server. It then hands over to BindSystem, which moves the
 * attachable system's config, videowall and plans into the current storage and deactivates the old
 * one. ModifyStorageOnServers is shared by the repair and bind steps, and pushes a storage address
 * to many servers in parallel.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests;
using Gardalor.Util;
using Localization.Strings.Configurator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;

namespace Configurator.Common
{
    // The strings of the storage windows (the namespace Configurator.ConfigStorage would take the name first).
    using ConfigStorage = Localization.Strings.Configurator.ConfigStorage;
    /// <summary>
    /// Stateless helpers: every method works only through the request senders, configs and dialog
    /// passed in, so calls share no state apart from the remote servers themselves.
    /// </summary>
    static class ConfiguratorStorageHelper
    {
        /// <summary>
        /// Получение статуса активности хранилища.
        /// </summary>
        /// <param name="configProvider">Поставщик конфигурации.</param>
        /// <returns>Статус.</returns>
        public static StorageStatus GetStorageStatus(AdvancedConfigProvider configProvider)
        {
            // Starts as NonActive, so an exception of any type from the provider is swallowed and
            // reported as an inactive storage instead of being thrown.
            StorageStatus result = StorageStatus.NonActive;

            try
            {
                result = configProvider.GetStorageStatus();
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Присоединение системы подключаемого сервера к текущей системе.
        /// </summary>
        /// <param name="attachableServerUrl">Адрее подключаемого сервера.</param>
        /// <param name="getAttachableAuthInfo">Функция возвращающая логин/пароль пользователя на подключаемом сервере</param>
        /// <param name="currentRequestSender">Шлюз системы, к которой подключаемся.</param>
        /// <param name="currentMainConfig">конфиг системы к которой подключамся.</param>
        /// <param name="waitDialog">Диалог ожидания.</param>
        public static void AttachSystemToCurrentSystem(string attachableServerUrl, Func<AuthInfo> getAttachableAuthInfo,
            ConfigProviderRequestSender currentRequestSender, CommonConfig currentMainConfig, IWaitDialog waitDialog)
        {
            ConfigProviderUtils.MergeActionLogger.LogInfo("AttachSystemToCurrentSystem - мержим 2 системы северов, " +
                string.Format("сервер: {0} к серверу: {1}", attachableServerUrl, currentRequestSender.ServerUrl));

            // Every check runs before the user is asked for credentials, so a rejected attach
            // fails without prompting; an exception from the checks leaves the wait dialog as it
            // is.
            waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

            var sw = Stopwatch.StartNew();
            //проведем необходимые проверки еще до привязки
            CheckAndFixStorageLocalHost(currentRequestSender.ServerUrl, currentRequestSender.AuthInfo, true, currentMainConfig);
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"CheckAndFixStorageLocalHost - success; time = {sw.ElapsedMilliseconds}");

            sw = Stopwatch.StartNew();
            CheckBeforeBindingSystem(attachableServerUrl, currentRequestSender, currentMainConfig);
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"CheckBeforeBindingSystem - success; time = {sw.ElapsedMilliseconds}");


            waitDialog.StartLongOperation(MultiServersOperationsStrings.GetAuthData);
            // The wait dialog is hidden only while the credentials callback runs and is shown
            // again before binding; if the callback throws, ReShow is not reached.
            waitDialog.Hide();
            var attachableAuthInfo = getAttachableAuthInfo();
            waitDialog.ReShow();

            BindSystem(attachableAuthInfo, attachableServerUrl, currentRequestSender, currentMainConfig, waitDialog);
            ConfigProviderUtils.MergeActionLogger.LogInfo(
                "AttachSystemToCurrentSystem - success");
        }

        /// <summary>
        /// The replacement candidate starts as the current storage URL. It becomes serverUrl when
        /// that server is the storage itself and serverUrl is not localhost. Any config server
        /// whose Id equals the storage id and whose Ip is not localhost then overrides it, and the
        /// last such match wins. Nothing happens unless the stored URL contains localhost. If a
        /// non-localhost candidate exists, the new host is saved on the server, written into the
        /// matching in-memory config entry and sent to every configured server; otherwise the
        /// method throws only when shouldGenerateEx is true.
        /// </summary>
        public static void CheckAndFixStorageLocalHost(string serverUrl, AuthInfo authInfo,
            bool shouldGenerateEx, CommonConfig config)
        {

            var requestSender = new ConfigProviderRequestSender(serverUrl, authInfo);

            var storageId = requestSender.GetStorageId();
            var storageUrl = requestSender.GetStorageUrl(true);

            var newStorageUrl = storageUrl;

            //если это текущий сервер - берем его URL
            var attachedServerInfo = (ServerInfo)new ServerInfoRequest(serverUrl).Process();
            // When the server does not answer the info request, the whole check is skipped
            // silently instead of failing.
            if (attachedServerInfo == null)
            {
                return;
            }
            if (attachedServerInfo.ServerId == storageId && !serverUrl.ContainsLocalHost())
                newStorageUrl = serverUrl;

            foreach (var secServer in config.Servers)
            {
                if (secServer.Id == storageId && !secServer.Ip.ContainsLocalHost())
                    newStorageUrl = secServer.GetServerUrl();
            }

            if (storageUrl.ContainsLocalHost())
            {
                if (!newStorageUrl.ContainsLocalHost())
                {
                    ConfigProviderUtils.ActionLogger.LogInfo(
                        $"SaveServerIp. storageId: {storageId}, newUrl: {newStorageUrl}");

                    var sw = Stopwatch.StartNew();
                    // Only the host is stored, both remotely here and in the matching config entry
                    // below, so the two records agree before the broadcast.
                    requestSender.SaveServerIp(storageId, newStorageUrl.GetHostFromUrl());
                    sw.Stop();

                    ConfigProviderUtils.ActionLogger.LogInfo($"FINISH SaveServerIp. time = {sw.ElapsedMilliseconds}");

                    var ms = config.Servers.FirstOrDefault(a => a.Id == storageId);
                    if (ms != null)
                    {
                        ms.Ip = newStorageUrl.GetHostFromUrl();
                    }
                    // The config's superuser credentials serve as the super authentication, while
                    // the caller's authInfo is used to reach each server.
                    var attachedAuthInfo = AuthInfo.CreateFromStrings(config.SuperUser, config.SuperPass);

                    var serverUrls = config.Servers.Select(secServer => secServer.GetServerUrl()).ToList();

                    sw = Stopwatch.StartNew();

                    // Every server listed in the config receives the new address, and this call
                    // blocks until all of them are done.
                    ModifyStorageOnServers(attachedAuthInfo, newStorageUrl,
                        storageId, serverUrls, authInfo,
                        $"CheckAndFixStorageLocalHost to {serverUrl}");

                    sw.Stop();
                    ConfigProviderUtils.ActionLogger.LogInfo(
                        $"FINISH ModifyStorageOnServers. time = {sw.ElapsedMilliseconds}");
                    return;
                }
                // Reached only when the storage URL is localhost and no replacement was found.
                if (shouldGenerateEx)
                    throw new ConfigProviderException(string.Format(ConfigStorage.NeedChangeLocalIp, serverUrl));
            }
        }

        public static void CheckBeforeBindingSystem(string attachableServerUrl,
            ConfigProviderRequestSender currentRequestSender, CommonConfig currentConfig)
        {
            // A localhost URL is refused before any network call is made.
            if (attachableServerUrl.ContainsLocalHost())
            {
                throw new ConfigProviderLocalHostException(Localization.Strings.ConfigStorage.ConfigApi.ErrorLocalIP2);
            }

            var sw = Stopwatch.StartNew();
            // Returns the attachable server's id once both servers have passed the license and
            // compatibility checks.
            var attachableServerId = CheckProductTypesAndReturnServerIdFromServer(currentRequestSender.ServerUrl, attachableServerUrl);
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"CheckProductTypesAndReturnServerIdFromServer; time = {sw.ElapsedMilliseconds}");

            var cs = $"CheckBeforeBindingSystem, attachableServerUrl: {attachableServerUrl}, " +
                   $"\ncurrent system Servers: ({currentRequestSender.ServerUrl}):";

            // Only builds a log line listing each current server; nothing in this loop affects the
            // outcome.
            foreach (var secServer in currentConfig.Servers)
            {
                var srv = currentConfig.GetServer(secServer.Id);
                cs += $"\n\tid: {secServer.Id}, port: {srv.Port}, serverUrl: {srv.GetServerUrl()}, name: {srv.Name}";
            }
            ConfigProviderUtils.MergeActionLogger.LogInfo(cs);


            // Attaching a server whose id is already a member of the current system is rejected.
            if (currentConfig.Servers.Any(a => a.Id == attachableServerId))
            {
                throw new ConfigProviderCynobexExistException(ConfigStorage.SameServerExist);
            }
        }


        /// <summary>
        /// Performs the merge after the caller's checks. It needs admin credentials on the
        /// attachable server, active storages on both sides, a reachable attachable server and
        /// enough licensed server slots. Each failed condition throws before anything is sent to
        /// the storage. The one remote change that can come earlier is the storage-address repair
        /// on the attachable side.
        /// </summary>
        private static void BindSystem(AuthInfo attachableAuthInfo, string attachableServerUrl, ConfigProviderRequestSender currentRequestSender, CommonConfig currentUnattachedConfig, IWaitDialog waitDialog)
        {
            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"attachableServerUrl: {attachableServerUrl}, " +
                $"attachableAuthInfo.Name: {attachableAuthInfo.UserName}, currentServerUrl: {currentRequestSender.ServerUrl}");

            var attachableRequestSender = new ConfigProviderRequestSender(attachableServerUrl, attachableAuthInfo);

            waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

            var sw = Stopwatch.StartNew();
            var storageId = currentRequestSender.GetStorageId();
            var storageUrl = currentRequestSender.GetStorageUrl(true);

            sw.Stop();
            ConfigProviderUtils.MergeActionLogger.LogInfo($"GetStorageId & GetStorageUrl time = {sw.ElapsedMilliseconds}");

            sw = Stopwatch.StartNew();
            // The attachable system's full config is used both for the rights check and as the
            // payload moved into the current storage.
            var attachedUnattachedConfig = attachableRequestSender.GetFullConfig();
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"GetFullConfig from {attachableServerUrl} time = {sw.ElapsedMilliseconds}");

            // The user entered in the callback must belong to an admin group in the attachable
            // system's own config.
            if (!attachedUnattachedConfig.FindUserByAuthInfo(attachableAuthInfo).Group.IsAdmin)
            {
                ConfigProviderUtils.MergeActionLogger.LogError("Attachable authInfo haven't admin rights");
                throw new ConfigProviderNoRigthsToConfigureException(Localization.Strings.Configurator.ConfiguratorMain.UserHasNoRights);
            }

            waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

            sw = Stopwatch.StartNew();
            // Passing false lets the repair fix a localhost storage address on the attachable side
            // when it can, and never throws when it cannot.
            CheckAndFixStorageLocalHost(attachableServerUrl, attachableAuthInfo, false, attachedUnattachedConfig);
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo($"CheckAndFixStorageLocalHost for attachableServerUrl = {attachableServerUrl}; time = {sw.ElapsedMilliseconds}");

            sw = Stopwatch.StartNew();
            var isStorageAvailableCur = IsStorageAvailable(currentRequestSender);
            var isStorageAvailableForAttachable = IsStorageAvailable(attachableRequestSender);
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo($"IsStorageAvailable; time = {sw.ElapsedMilliseconds}");

            if (!isStorageAvailableCur || !isStorageAvailableForAttachable)
            {
                TypeUtils.Noop(
                    $"статус 1 сервера ({currentRequestSender.ServerUrl}): {isStorageAvailableCur}, статус 2 сервера ({attachableRequestSender.ServerUrl}): {isStorageAvailableForAttachable}");
                throw new ConfigProviderException(ConfigStorage.OneOfTwoIsDisconnect);
            }

            sw = Stopwatch.StartNew();
            var serverInfo = (ServerInfo)new ServerInfoRequest(attachableServerUrl).Process();
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"ServerInfoRequest for {attachableServerUrl}; time = {sw.ElapsedMilliseconds}");

            if (serverInfo == null)
            {
                throw new ConfigProviderException(string.Format(Localization.Strings.Configurator.ConfigStorage.CantFindServer,
                    attachableServerUrl));
            }

            // The attachable servers' URLs are captured before the merge, because these are the
            // servers that must later learn the new storage address.
            var addedServers = new List<string>();
            addedServers.AddRange(attachedUnattachedConfig.Servers
                .Select(secServer => secServer.GetServerUrl()));

            //проверку плотности делаем на лицухе main сервера системы, к которой присоединяемся
            var maxServersDensity = currentUnattachedConfig.Servers
                .First()
                .LicParams.MaxServers;

            waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"addedServersCount: {addedServers.Count}, currentServersCount: {currentUnattachedConfig.ServersCount}");
            // The limit comes from the first current server and is checked against the combined
            // count. For example, a limit of 5 with 2 attachable and 3 current servers passes,
            // because 5 < 5 is false; with 4 current servers, 5 < 6 throws. First throws when the
            // current config lists no servers.
            if (maxServersDensity < addedServers.Count + currentUnattachedConfig.ServersCount)
            {
                throw new ConfigProviderException(ConfigStorage.WrongLicense);
            }
            ConfigProviderUtils.MergeActionLogger.LogInfo($"MergeSystems: {attachableServerUrl} to {storageUrl}, " +
                                                          $"attachedAuthInfo.Name: {attachableAuthInfo.UserName}, " +
                                                          $"newStorageAuthInfo.Name: {attachableAuthInfo.UserName}");
            waitDialog.StartLongOperation(string.Empty);

            // From here on, superuser credentials from each config replace the user's login: the
            // attachable sender is re-created with its superuser, and the current storage is
            // reached with its superuser.
            var attachedAuthInfo = AuthInfo.CreateFromStrings(attachedUnattachedConfig.SuperUser, attachedUnattachedConfig.SuperPass);
            var currentAuthInfo = AuthInfo.CreateFromStrings(currentUnattachedConfig.SuperUser, currentUnattachedConfig.SuperPass);

            attachableRequestSender = new ConfigProviderRequestSender(attachableServerUrl, attachedAuthInfo);

            sw = Stopwatch.StartNew();

            // The attach request goes to the storage URL and not to the server the user connected
            // to, using that connection's own credentials.
            var newCurrentSystemRequestSender = new ConfigProviderRequestSender(storageUrl,
                currentRequestSender.AuthInfo);
            newCurrentSystemRequestSender.SendAttachSystemToStorage(attachedUnattachedConfig);

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"start merge plans and videowall");

            newCurrentSystemRequestSender = new ConfigProviderRequestSender(storageUrl, currentAuthInfo);
            // Videowall transfer is best effort: any failure is only logged and the merge
            // continues.
            try
            {
                var videowallConfig = attachableRequestSender.GetVideowallConfig();
                newCurrentSystemRequestSender.SaveVideowallConfig(videowallConfig);
            }
            catch (Exception exc)
            {
                TypeUtils.Noop(exc, "Не удалось перенести видеостену при мерже двух систем.");
            }

            // теперь перенесем планы
            var plans = attachedUnattachedConfig.Plans;

            if (plans != null)
            {
                foreach (var plan in plans)
                {
                    // Plans with an empty image id or plan id are skipped. Each remaining image is
                    // copied under the same image id, and a failure on one plan does not stop the
                    // others.
                    if (plan.ImageId == Guid.Empty || plan.Id == Guid.Empty)
                        continue;
                    try
                    {
                        var image = attachableRequestSender.GetPlan(plan.ImageId);
                        if (image != null)
                        {
                            newCurrentSystemRequestSender.SavePlan(image, plan.ImageId);
                        }
                    }
                    catch (Exception exc)
                    {
                        TypeUtils.Noop(exc, $"Не удалось перенести план: {plan.ImageId} при мерже двух систем");
                    }
                }
            }

            ConfigProviderUtils.MergeActionLogger.LogInfo($"deactivate old storage = {attachableServerUrl}");
            // Deactivation comes after the config, videowall and plans have been copied, so every
            // read from the attachable side happens while its storage is still active.
            attachableRequestSender.DeactivateStorage();

            sw.Stop();
            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"FINISH MergeTwoSystems; time = {sw.ElapsedMilliseconds}");

            waitDialog.StartLongOperation(MultiServersOperationsStrings.StartSystemRecovery);

            sw = Stopwatch.StartNew();
            // Each former attachable server is told the current storage location; it is reached
            // with the user's attachable credentials and authorized with the current superuser.
            ModifyStorageOnServers(AuthInfo.CreateFromStrings(currentUnattachedConfig.SuperUser, currentUnattachedConfig.SuperPass), storageUrl, storageId,
                addedServers, attachableAuthInfo, $"BindSystem from {attachableServerUrl} to {currentRequestSender.ServerUrl}");
            sw.Stop();

            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"FINISH ModifyStorageOnServers; time = {sw.ElapsedMilliseconds}");
        }

        /// <summary>
        /// Queries the second URL first and then the first. Both must answer, and neither may
        /// report IncorrectLicense. The compatibility checker then receives the first server's info
        /// before the second's. Only the second server's id is returned.
        /// </summary>
        private static Guid CheckProductTypesAndReturnServerIdFromServer(string serverUrl1, string serverUrl2)
        {
            var serverInfo = (ServerInfoEx)new ServerInfoRequest(serverUrl2).Process();
            if (serverInfo == null)
            {
                throw new ConfigProviderException(string.Format(ConfigStorage.CantFindServer, serverUrl2));
            }

            if (serverInfo.ServerState == ServerStates.IncorrectLicense)
            {
                throw new ConfigProviderException(string.Format(ConfigStorage.AddingServerIncorrectLicense, serverUrl2));
            }

            var serverInfo1 = (ServerInfo)new ServerInfoRequest(serverUrl1).Process();
            if (serverInfo1 == null)
            {
                throw new ConfigProviderException(string.Format(ConfigStorage.CantFindServer, serverUrl1));
            }

            if (serverInfo1.ServerState == ServerStates.IncorrectLicense)
            {
                throw new ConfigProviderException(string.Format(ConfigStorage.AddingServerIncorrectLicense, serverUrl1));
            }

            ServersMergeCompatibilityChecker.CheckServersCompatibility(serverInfo1, serverInfo);

            return serverInfo.ServerId;
        }

        /// <summary>
        /// Starts one task per URL at once and blocks until all of them end; an empty list returns
        /// immediately. An exception that escapes a task surfaces from Task.WaitAll as an
        /// AggregateException, after every task has finished.
        /// </summary>
        public static void ModifyStorageOnServers(AuthInfo superAuth, string storageUrl, Guid storageId,
            List<string> serverUrls, AuthInfo serversAuthInfo, string initiatorName,
            bool throwExc = false)
        {
            var tasks = new Task[serverUrls.Count];

            var i = 0;
            foreach (var serverUrl in serverUrls)
            {
                ConfigProviderUtils.ActionLogger.LogInfo(
                    "ModifyStorageOnServer: " +
                    $"\nstorageUrl: {storageUrl}, serverUrl: {serverUrl}, storageId: {storageId}, " +
                    $"serversAuthInfo.Name: {serversAuthInfo.UserName}, superAuth.Name: {superAuth.UserName}");

                var task = ModifyStorageOnServer(storageUrl, serverUrl, serversAuthInfo,
                    storageId, superAuth, initiatorName, throwExc);

                tasks[i] = task;
                i++;
            }

            Task.WaitAll(tasks);
        }

        /// <summary>
        /// The task is created with the LongRunning hint and started before it is returned, so the
        /// caller only has to wait. A localhost storage URL is refused for each server.
        /// ConfigProviderException is logged and passed to the rethrow helper only when throwExc is
        /// set; other exception types are not caught here.
        /// </summary>
        private static Task ModifyStorageOnServer(string storageUrl,
            string serverUrl, AuthInfo serversAuthInfo, Guid storageId,
            AuthInfo superAuth, string initiatorName,
            bool throwExc = false)
        {
            var task = new Task(() =>
            {
                try
                {
                    if (storageUrl.ContainsLocalHost())
                        throw new ConfigProviderLocalHostException(
                            Localization.Strings.ConfigStorage.Errors.LocalIpSetStorage);
                    new ConfigProviderRequestSender(serverUrl, serversAuthInfo)
                        .ModifyStorageLocation(superAuth, storageUrl, storageId, initiatorName);
                }
                catch (ConfigProviderException e)
                {
                    var message = $"Fail try send main server address to server: {serverUrl}.";

                    TypeUtils.Noop(e, message);

                    if (throwExc)
                        ConfigProviderUtils.FindAndLogExceptionAndThrow(e, message, true, true);
                }
            }, TaskCreationOptions.LongRunning);

            task.Start();

            return task;
        }

        /// <summary>
        /// Only ConfigProviderException maps to false; other exception types propagate to the
        /// caller.
        /// </summary>
        public static bool IsStorageAvailable(ConfigProviderRequestSender requestSender)
        {
            try
            {
                var storageStatus = requestSender.GetStorageStatus();

                ConfigProviderUtils.ActionLogger.LogInfo(
                    $"IsStorageAvailable: " +
                    $"\nrequestSender.ServerUrl: {requestSender.ServerUrl}, IsActive: {storageStatus.IsActive}");

                return storageStatus.IsActive;
            }
            catch (ConfigProviderException e)
            {
                TypeUtils.Noop(e, "Ошибка при проверки доступности хранилища");
                return false;
            }
        }
    }
}
