/*
 * Extension methods that trim, rewrite or repair a CommonConfig: cutting it to one server, to what
 * one authorized user may see, or to what a user group may configure, and clearing references to
 * servers, maps and objects that no longer exist. Channel removal follows one pattern: while
 * enumerating ChannelsBindings, the channel is removed from ChannelsConfig at once and its key is
 * collected, and the bindings entries are removed in a second loop so the dictionary is not
 * changed during enumeration. After channels go, security objects left with no channels are
 * removed, except the root object. The cutting and repair methods change the config passed in,
 * while ReplaceServerId edits the object returned by GetDeepCopy. ConvertToSingleUserConfig runs
 * several private helpers in a fixed order that later steps depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;

#pragma warning disable 1591

internal static class ConfigExtensions
{

    /// <summary>
    /// Changes originalConfig itself and wraps that same instance, so a caller that still needs the
    /// full config must pass a copy.
    /// </summary>
    public static SingleServerConfig CutToSingleServersConfig(this CommonConfig originalConfig, Guid serverId)
    {
        // удаляем все сервера, кроме текущего
        foreach (var secServer in originalConfig.Servers.Where(secServer => secServer.Id != serverId).ToList())
        {
            // The Where is materialized with ToList above, so RemoveServer can change Servers
            // while this loop runs.
            originalConfig.RemoveServer(secServer);
        }

        // удаляем каналы, непривязанные к этому серверу
        var channelsToUnbind = new List<Guid>();
        foreach (var pair in originalConfig.ChannelsBindings)
        {
            // Every binding, kept or not, has its MapsList cleared at the end of this loop body,
            // so no channel in the result refers to maps.
            var bindings = pair.Value;
            // A channel is kept if the server fills any of its three roles; e.g. ServerId=A,
            // ReservedServerId=S keeps the channel when cutting to S.
            if (bindings.ServerId != serverId && bindings.ReservedServerId != serverId && bindings.ReplicationServerId != serverId)
            {
                channelsToUnbind.Add(pair.Key);
                // Only the key is collected for ChannelsBindings, because removing from the
                // dictionary being enumerated would break the foreach.
                originalConfig.ChannelsConfig.RemoveSecChannel(pair.Key);
            }
            // тут ещё чистим привязку каналов к мнемосхемам
            pair.Value.MapsList.Clear();
        }

        foreach (var id in channelsToUnbind)
        {
            originalConfig.ChannelsBindings.Remove(id);
        }

        return new SingleServerConfig(originalConfig);
    }

    // меняем идентификатор сервера, на которым была получена конфигурация на идентификатор, указанный в конструкторе
    // используется при создании копии конфигурации в режиме "Один сервер" (иначе исключение, когда  подключаешься к резервному серверу)
    public static SingleServerConfig ReplaceServerId(this SingleServerConfig config, Guid serverId, Guid oldServerId)
    {
        var commonConfig = config.Config.GetDeepCopy();
        // CommonConfig.ReplaceServerId takes (old, new), the reverse of this method's parameter
        // order, and the bindings below are patched separately.
        commonConfig.ReplaceServerId(oldServerId, serverId);

        foreach (var pair in commonConfig.ChannelsBindings)
        {
            var bindings = pair.Value;
            // Each role is checked on its own, so a binding with ServerId=old and
            // ReplicationServerId=old gets both set to the new id, while an unrelated
            // ReservedServerId is left alone.
            if (bindings.ServerId == oldServerId)
            {
                bindings.ServerId = serverId;
            }
            if (bindings.ReservedServerId == oldServerId)
            {
                bindings.ReservedServerId = serverId;
            }
            if (bindings.ReplicationServerId == oldServerId)
            {
                bindings.ReplicationServerId = serverId;
            }
        }

        return new SingleServerConfig(commonConfig);
    }

    // метод лишь для работы ServerUser'a, т.к. по-хорошему надо бы убрать лишнее из ApplyConfigFromServer
    public static void ConvertToSingleUserConfig(this CommonConfig commonConfig,
                                                 AuthInfo authInfo,
                                                 string connectedServerUrl,
                                                 Guid connectedServerId)
    {
        // суперпользователь получает конфигурацию целиком
        if (commonConfig.CheckSuperUser(authInfo))
        {
            // The superuser's config is left whole, including every user, group and the
            // SuperUser/SuperPass values.
            return;
        }

        User authUser = commonConfig.GetAuthorizedUser(authInfo);
        if (authUser == null)
        {
            // Reached when the credentials match neither the superuser nor any user.
            throw new ServerNotAuthentificatedException("Ошибка авторизации.ConvertToSingleUserConfig.");
        }

        // удаляем всех пользователей, кроме авторизованного
        var usersToRemove = commonConfig.Users.Where(user => user.Id != authUser.Id).ToList();

        // Called with the list before any of those users are removed, so it still sees them in the
        // config.
        commonConfig.FillCuttedUserInfo(usersToRemove);
        foreach (var user in usersToRemove)
        {
            commonConfig.RemoveUser(user);
        }

        // Channels forbidden for both real time and archive go first; the flags computed below
        // then only cover the channels that remain in the bindings.
        RemoveForbiddenInfoForUserGroup(commonConfig, authUser.Group);

        RemoveForbiddenPlansForUserGroup(commonConfig, authUser.Group.ForbiddenPlans);

        RemoveForbiddenAnaliticsForUserGroup(commonConfig, authUser.Group.ForbiddenAnaliticModules);

        // сбрасываем все разрешения на каналы и объекты
        var forbiddenForRT = commonConfig.ChannelsBindings.Where(cb => cb.Value.IsRealTimeForbidden(authUser.Group))
            .Select(cb => cb.Key).ToList();
        var forbiddenForWatch = commonConfig.ChannelsBindings.Where(cb => cb.Value.IsArchiveForbidden(authUser.Group))
            .Select(cb => cb.Key).ToList();
        var forbiddenForConfig = commonConfig.ChannelsBindings.Where(cb => cb.Value.IsConfigureForbidden(authUser.Group))
            .Select(cb => cb.Key).ToList();
        // The three forbidden sets are taken before this loop clears the group lists; afterwards
        // each binding names only the authorized group, and only for the rights it lacked.
        foreach (KeyValuePair<Guid, ChannelBindings> cb in commonConfig.ChannelsBindings)
        {
            cb.Value.ForbiddenGroupsRT.Clear();
            cb.Value.ForbiddenGroupsArchive.Clear();
            cb.Value.ForbiddenGroupsConfigure.Clear();

            if (forbiddenForRT.Contains(cb.Key))
            {
                cb.Value.ForbidRealTimeForGroup(authUser.Group);
            }

            if (forbiddenForWatch.Contains(cb.Key))
            {
                cb.Value.ForbidArchiveForGroup(authUser.Group);
            }

            if (forbiddenForConfig.Contains(cb.Key))
            {
                cb.Value.ForbidConfigureForGroup(authUser.Group);
            }
        }

        // сбрасываем логин и пароль у суперпользователя
        commonConfig.SuperUser = string.Empty;
        // After this the config carries no superuser credentials, so CheckSuperUser cannot be
        // satisfied from it.
        commonConfig.SuperPass = string.Empty;

        // удаляем групп, кроме авторизовавшейся
        var groupsToRemove = commonConfig.UserGroups.Where(gr => gr.Id != authUser.Group.Id).ToList();
        // Groups are removed after users, and the authorized user's own group is kept.
        foreach (var userGroup in groupsToRemove)
        {
            commonConfig.RemoveUserGroup(userGroup.Id);
        }

        // Runs last, after the server list is final, so the address is written into the server
        // entry the client will see.
        ReplaceConnectedServerUrlToReal(commonConfig, connectedServerUrl, connectedServerId);
    }

    /// <summary>
    /// With the flag false, bindings whose primary server is missing are kept only for disabled
    /// channels, and empty objects are not removed.
    /// </summary>
    public static void RepairConfig(this CommonConfig config, bool shouldRemoveNonBindedChannels)
    {
        // A snapshot of the server list, used by every check in the loop below.
        var servers = config.Servers.ToList();

        var channelsToRemove = new List<Guid>();

        foreach (var pair in config.ChannelsBindings)
        {
            var bindings = pair.Value;

            // A primary ServerId that matches no server: the channel is removed, or an enabled
            // channel throws GardalorException and aborts the repair mid-way, with earlier changes
            // already applied.
            if (servers.All(s => s.Id != bindings.ServerId))
            {
                if (shouldRemoveNonBindedChannels)
                {
                    channelsToRemove.Add(pair.Key);
                    config.ChannelsConfig.RemoveSecChannel(pair.Key);
                }
                else if (!config.ChannelsConfig.GetChannel(pair.Key).IsDisabled)
                    throw new GardalorException($"channel {pair.Key} doesn't attach to any server, FAIL save config");
            }

            // ссылаемся на несуществующие сервера
            if (servers.All(s => s.Id != bindings.ReservedServerId))
            {
                // Reserved and replication links to servers not in the config are reset to
                // Guid.Empty instead of removing the channel.
                bindings.ReservedServerId = Guid.Empty;
            }

            if (servers.All(s => s.Id != bindings.ReplicationServerId))
            {
                bindings.ReplicationServerId = Guid.Empty;
            }


            // удаляем из зависимостей канала профили, которых нет в конфигурации
            foreach (var map in bindings.MapSecMaps().Where(map => !config.SecMaps.Contains(map)).ToList())
            {
                // Maps returned by MapSecMaps that are no longer in SecMaps are logged and dropped
                // from this channel's dependencies.
                Log.Instance.LogInfo(
                    $"REPAIR CONFIG: Удаляем профиль {map.Name} из зависимостей канала {pair.Key}");
                bindings.MapRemoveSecMap(map);
            }
        }

        foreach (var channelId in channelsToRemove)
        {
            config.ChannelsBindings.Remove(channelId);
        }

        // With exactly one server left, it is marked as not being a replication server.
        if (config.Servers.Count() == 1)
        {
            config.GetServer(config.Servers.First().Id).IsReplicationServer = false;
        }

        // Ids are collected with ToList first, so RemoveSecObject can change SecObjects inside the
        // loop.
        foreach (var objId in config.ChannelsConfig.SecObjects.Where(
            (secObject) => { return (secObject.ChannelsCount == 0); }).Select((secObject) => { return secObject.Id; }).ToList())
        {
            // не удаляем базовый объект
            if (!objId.Equals(config.ChannelsConfig.RootSecObject.Id))
            {
                SecObject secObj = config.ChannelsConfig.SecObjects.FirstOrDefault((secObject) => { return secObject.Id == objId; });

                if (secObj != null)
                {
                    if (shouldRemoveNonBindedChannels)
                    {
                        Log.Instance.LogInfo($"REPAIR CONFIG: Удаляем пустой объект {secObj.Name}");
                        config.ChannelsConfig.RemoveSecObject(objId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Channels whose primary server is serverId are removed; channels that use it only as reserved
    /// or replication server stay, with that link reset to Guid.Empty.
    /// </summary>
    public static void RemoveServersChannelsFromConfig(this CommonConfig config, Guid serverId)
    {
        var channelsToRemove = new List<Guid>();
        foreach (var pair in config.ChannelsBindings)
        {
            var bindings = pair.Value;
            if (bindings.ServerId == serverId)
            {
                channelsToRemove.Add(pair.Key);
                config.ChannelsConfig.RemoveSecChannel(pair.Key);
            }
            if (bindings.ReservedServerId == serverId)
            {
                bindings.ReservedServerId = Guid.Empty;
            }
            if (bindings.ReplicationServerId == serverId)
            {
                bindings.ReplicationServerId = Guid.Empty;
            }
        }

        foreach (var id in channelsToRemove)
        {
            config.ChannelsBindings.Remove(id);
        }

        // Unlike RepairConfig, empty objects are removed here regardless of any flag, except the
        // root object.
        foreach (var objId in config.ChannelsConfig.SecObjects.Where(
            (secObject) => { return (secObject.ChannelsCount == 0); }).Select((secObject) => { return secObject.Id; }).ToList())
        {
            // не удаляем базовый объект
            if (!objId.Equals(config.ChannelsConfig.RootSecObject.Id))
            {
                config.ChannelsConfig.RemoveSecObject(objId);
            }
        }
    }

    /// <summary>
    /// Either config being null counts as "no difference".
    /// </summary>
    public static bool AreUsersAndGroupsDifferent(this CommonConfig oldConfig, CommonConfig newConfig)
    {
        // если мы работает с конфигом без пользователей, но в базе есть два пользователя защищенные от удаления,
        // то если определить различие мы не можем, то считаем их одинаковыми
        if (newConfig == null)
            return false;
        if (oldConfig == null)
            return false;

        // Each helper only checks that entries of its first argument exist in the second, so both
        // directions are needed: old {A} and new {A, B} is false one way and true the other.
        if (AreUsersDifferent(oldConfig, newConfig)) return true;
        if (AreUsersDifferent(newConfig, oldConfig)) return true;

        if (AreUserGroupsDifferent(newConfig, oldConfig)) return true;
        if (AreUserGroupsDifferent(oldConfig, newConfig)) return true;

        return false;
    }

    /// <summary>
    /// Superuser always may configure; unknown credentials never; otherwise the user's group
    /// decides.
    /// </summary>
    public static bool CanConfigure(this CommonConfig config, AuthInfo requestAuth)
    {
        if (config.CheckSuperUser(requestAuth))
        {
            return true;
        }

        User user = config.GetAuthorizedUser(requestAuth);
        if (user == null)
        {
            return false;
        }

        return user.Group.CanConfigure;
    }

    public static bool IsCorrectAuthInfo(this CommonConfig config, AuthInfo authInfo) => config.GetAuthorizedUser(authInfo) != null || config.CheckSuperUser(authInfo);

    /// <summary>Возвращает конфигурацию без серверов и каналов, которые группе пользователя запрещено конфигурировать
    /// </summary>
    public static CommonConfig CutConfigForUserGroup(this CommonConfig configCopy, User authUser)
    {
        // Mutates configCopy and returns the same instance.
        RemoveForbiddenServers(configCopy, authUser.Group);
        RemoveForbiddenToConfigureChannels(configCopy, authUser);
        return configCopy;
    }

    private static void RemoveForbiddenServers(this CommonConfig config, UserGroup userGroup)
    {
        if (!userGroup.CanConfigureServers) return;

        // Servers whose ids are not in the group's allowed list are removed.
        List<Guid> allowedServersIdList = config.GetAllowedToConfigureServersForUserGroup(userGroup.Id);
        foreach (var secServer in config.Servers.Where(secServer => !allowedServersIdList.Contains(secServer.Id))
                                        .ToList())
        {
            config.RemoveServer(secServer);
        }
    }

    private static void RemoveForbiddenToConfigureChannels(this CommonConfig config, User user)
    {
        // Any channel whose bindings key is not in the user's allowed list is removed.
        var allowedToConfigureChannels = config.GetAllowedToConfigureChannelsForUser(user);
        var channelsIdsToRemove = new List<Guid>();
        foreach (var channelBindings in config.ChannelsBindings)
        {
            if (!allowedToConfigureChannels.Exists(channel => channel.Id == channelBindings.Key))
            {
                channelsIdsToRemove.Add(channelBindings.Key);
                config.ChannelsConfig.RemoveSecChannel(channelBindings.Key);
            }
        }

        // Must run before the bindings are removed below, since GetSecMapsToRemove reads
        // ChannelsBindings[channelId].MapsList for each removed id.
        RemoveMapsAndMapSwitchers(config, channelsIdsToRemove);

        foreach (var channelId in channelsIdsToRemove)
        {
            config.ChannelsBindings.Remove(channelId);
        }

        // удаляем объекты без каналов, кроме базового
        var objectsIdsToRemove = new List<Guid>();
        foreach (var secObject in config.ChannelsConfig.SecObjects)
        {
            // The root object is kept even when it has no channels.
            if (secObject.ChannelsCount == 0 && secObject.Id != config.ChannelsConfig.RootSecObject.Id)
                objectsIdsToRemove.Add(secObject.Id);
        }

        foreach (var objId in objectsIdsToRemove)
        {
            config.ChannelsConfig.RemoveSecObject(objId);
        }
    }

    private static void RemoveMapsAndMapSwitchers(this CommonConfig config, List<Guid> channelsIds)
    {
        var secMapsToRemove = GetSecMapsToRemove(config, channelsIds);
        // Switchers are found from the map list before any map is removed from the config.
        var secMapsSwitchersToRemove = GetSecMapSwitchersToRemove(config, secMapsToRemove);

        foreach (var secMap in secMapsToRemove)
        {
            config.RemoveMap(secMap);
        }

        foreach (var secMapsSwitcher in secMapsSwitchersToRemove)
        {
            config.RemoveMapSwitcher(secMapsSwitcher);
        }
    }

    /// <summary>
    /// A switcher is selected when its Maps contains any of the maps being removed.
    /// </summary>
    private static List<SecMapsSwitcher> GetSecMapSwitchersToRemove(CommonConfig config, List<SecMap> toRemoveSecMaps)
    {
        var resultMapsSwitchers = new List<SecMapsSwitcher>();
        foreach (SecMapsSwitcher secMapsSwitcher in config.SecMapsSwitchers)
        {
            foreach (SecMap toRemoveSecMap in toRemoveSecMaps)
            {
                if (secMapsSwitcher.Maps.Contains(toRemoveSecMap))
                    resultMapsSwitchers.Add(secMapsSwitcher);
            }
        }

        return resultMapsSwitchers;
    }

    // change server url to the real one, because client could be connected not to primary server. look at the spc BUG.15992
    private static void ReplaceConnectedServerUrlToReal(CommonConfig commonConfig, string connectedServerUrl, Guid connectedServerId)
    {
        // Does nothing without a server id, without a URL, or when the id is not a server in this
        // config.
        if (connectedServerId == Guid.Empty || string.IsNullOrEmpty(connectedServerUrl)) return;
        if (commonConfig.GetServer(connectedServerId) == null) return;

        try
        {
            var host = UrlHelper.GetHostFromUrl(connectedServerUrl);
            // 8080 is passed as the fallback port for GetPortFromUrl.
            var port = UrlHelper.GetPortFromUrl(connectedServerUrl, 8080);

            commonConfig.Servers.First(server => server.Id == connectedServerId).Ip = host;
            commonConfig.Servers.First(server => server.Id == connectedServerId).Port = port;
        }
        catch (Exception e)
        {
            // Errors are reported but not rethrown; since Ip and Port are assigned only after both
            // parse calls succeed, a parse failure leaves the old address in place.
            ErrorReporter.Report(e, "ConvertToSingleUserConfig. Ошибка при попытке сменить адрес сервера на адрес, к которому подключается клиент");
        }
    }

    private static void RemoveForbiddenInfoForUserGroup(this CommonConfig commonConfig, UserGroup userGroup)
    {
        var forbiddenChannelIds = new List<Guid>();
        ChannelsConfig config = commonConfig.ChannelsConfig;
        // A channel is dropped only when both real time and archive are forbidden; a channel
        // allowed for either is kept.
        foreach (var secChannel in config.SecChannels)
        {
            ChannelBindings channelBindings = commonConfig.ChannelsBindings[secChannel.Id];
            if (channelBindings.IsRealTimeForbidden(userGroup) && channelBindings.IsArchiveForbidden(userGroup))
            {
                forbiddenChannelIds.Add(secChannel.Id);
            }
        }
        
        // Removal happens after the loop, so SecChannels is not changed while being enumerated.
        foreach (Guid id in forbiddenChannelIds)
        {
            config.RemoveSecChannel(id);
        }

        // удаляем объекты, к которым не привязано ни одного канала
        foreach (var objId in config.SecObjects.Where((secObj) => { return (secObj.ChannelsCount == 0 && secObj.Id != config.RootSecObject.Id); }).Select((secObj) => { return secObj.Id; }).ToList())
        {
            config.RemoveSecObject(objId);
        }

        // Called once, after all channel and object removals.
        commonConfig.NotifyChannelsConfigChanged(null);
    }

    private static void RemoveForbiddenPlansForUserGroup(this CommonConfig commonConfig, List<Guid> forbiddentPlans)
    {
        // An empty forbidden list leaves the plans as they are.
        if (forbiddentPlans.Count == 0)
            return;

        var forbiddenPlansToRemove = new List<Plan>();
        foreach (Plan plan in commonConfig.Plans)
        {
            if (forbiddentPlans.Contains(plan.Id))
            {
                forbiddenPlansToRemove.Add(plan);

                if (plan.ChildrenCount > 0)
                {
                    foreach (var child in plan.Children)
                    {
                        // Children of a removed plan move up to its parent: with G > P > C and P
                        // forbidden, C.Parent becomes G and G.Children gains C and loses P.
                        commonConfig.GetPlanById(child).Parent = plan.Parent;

                        Plan parentPlan = commonConfig.GetPlanById(plan.Parent);
                        // When the removed plan's parent is not found, the children still get its
                        // Parent value but no Children list is updated.
                        if (parentPlan != null)
                        {
                            parentPlan.Children.Add(child);
                            parentPlan.Children.Remove(plan.Id);
                        }
                    }
                }
            }
        }

        // Plans are removed after the loop, so Plans is not changed while being enumerated.
        foreach (Plan planToRemove in forbiddenPlansToRemove)
        {
            commonConfig.RemovePlan(planToRemove);
        }
    }

    private static void RemoveForbiddenAnaliticsForUserGroup(this CommonConfig commonConfig, List<Guid> forbiddenAnalitics)
    {
        if (forbiddenAnalitics.Count == 0)
            return;

        // Each forbidden analytic id is removed from every channel's AttachedAnalysts; the loops
        // walk forbiddenAnalitics, not the list being changed.
        foreach (var channel in commonConfig.ChannelsConfig.SecChannels)
            foreach (var analiticId in forbiddenAnalitics)
                if (channel.AttachedAnalysts.Contains(analiticId))
                    channel.AttachedAnalysts.Remove(analiticId);
    }

    private static bool AreUsersDifferent(CommonConfig oldConfig, CommonConfig newConfig)
    {
        foreach (var user in oldConfig.Users)
        {
            if (!newConfig.UserExists(user.Id)) return true;

            // Users with the same id count as different only when PassHash differs; other user
            // fields are not compared.
            if (newConfig.Users.First(newUser => newUser.Id == user.Id).PassHash != user.PassHash) return true;
        }

        return false;
    }

    private static bool AreUserGroupsDifferent(CommonConfig oldConfig, CommonConfig newConfig)
    {
        foreach (var userGroup in oldConfig.UserGroups)
        {
            if (!newConfig.UserGroupExists(userGroup.Id)) return true;

            // Groups with the same id are compared with the group type's Equals.
            if (!newConfig.UserGroups.First(newGroup => newGroup.Id == userGroup.Id).Equals(userGroup)) return true;
        }

        return false;
    }

    private static List<SecMap> GetSecMapsToRemove
        (CommonConfig config, List<Guid> channelsIds)
    {
        // A list used as a set: Contains keeps each map once even when several removed channels
        // refer to it.
        var secMapsToRemoveHashSet = new List<SecMap>();
        foreach (var channelId in channelsIds)
        {
            foreach (var secMap in config.ChannelsBindings[channelId].MapsList
                                         .Select(secMapPair => secMapPair.secMap))
            {
                if (!secMapsToRemoveHashSet.Contains(secMap))
                    secMapsToRemoveHashSet.Add(secMap);
            }
        }

        return secMapsToRemoveHashSet;
    }
}
