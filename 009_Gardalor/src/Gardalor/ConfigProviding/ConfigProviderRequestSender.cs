using System;
using System.Collections.Generic;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests;
using Gardalor.ConfigProviding.Requests.ConfigWriter;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Sends the config provider's requests to one server with one login and turns the server's refusals into
    /// the provider's exceptions: a wrong login into ConfigProviderAuthException, a missing licence into
    /// ConfigProviderLicenceException, a blocked client into ConfigProviderUserBlockedException, an unreachable
    /// server into ConfigProviderServConnException, any other error into ConfigProviderException (the provider's
    /// own exceptions go through as they are).
    /// </summary>
    public class ConfigProviderRequestSender
    {
        public const int DefaultTimeoutMs = 60000;

        public ConfigProviderRequestSender(string serverUrl, AuthInfo authInfo, int timeoutMs = DefaultTimeoutMs)
        {
            ServerUrl = serverUrl;
            AuthInfo = authInfo;
            TimeoutMs = timeoutMs;
        }

        public string ServerUrl { get; private set; }

        public AuthInfo AuthInfo { get; private set; }

        public int TimeoutMs { get; private set; }

        public CommonConfig GetFullConfig()
        {
            return (CommonConfig)Send(new GetFullConfigRequest(ServerUrl, AuthInfo));
        }

        public Guid GetStorageId()
        {
            return (Guid)Send(new GetStorageIdRequest(ServerUrl, AuthInfo));
        }

        /// <summary>The storage's address; a failure is logged with its original exception when asked.</summary>
        public string GetStorageUrl(bool logOriginalException)
        {
            try
            {
                return (string)Send(new GetStorageUrlRequest(ServerUrl, AuthInfo));
            }
            catch (ConfigProviderException e)
            {
                if (logOriginalException)
                    Logger.LogException(e, "The storage address could not be got from " + ServerUrl);
                throw;
            }
        }

        public StorageStatus GetStorageStatus()
        {
            return (StorageStatus)Send(new GetStorageStatusRequest(ServerUrl, AuthInfo));
        }

        public CommonConfigInfo GetStorageConfigInfo()
        {
            return (CommonConfigInfo)Send(new GetCommonConfigInfoRequest(ServerUrl, AuthInfo, false));
        }

        public CommonConfigInfo GetSingleServerCommonConfigInfo()
        {
            return (CommonConfigInfo)Send(new GetCommonConfigInfoRequest(ServerUrl, AuthInfo, true));
        }

        public TimedServersConnectionsInfo GetTimedServersConnectionsInfo()
        {
            return (TimedServersConnectionsInfo)Send(new GetTimedServersConnectionsInfoRequest(ServerUrl, AuthInfo));
        }

        public void SaveConfig(CommonConfig config)
        {
            Send(new SaveConfigRequest(ServerUrl, AuthInfo, config));
        }

        public void SavePlan(byte[] image, Guid imageId)
        {
            Send(new SavePlanRequest(ServerUrl, AuthInfo, image, imageId));
        }

        /// <summary>The plan's image, or null when the server has none (it answers an empty image).</summary>
        public byte[] GetPlan(Guid imageId)
        {
            var image = (byte[])Send(new GetPlanRequest(ServerUrl, AuthInfo, imageId));
            return image == null || image.Length == 0 ? null : image;
        }

        public void SaveServerIp(Guid serverId, string newHost)
        {
            Send(new SaveServerAddressRequest(ServerUrl, AuthInfo, serverId, newHost, 0));
        }

        public void SaveServerPort(Guid serverId, int newPort)
        {
            Send(new SaveServerAddressRequest(ServerUrl, AuthInfo, serverId, null, newPort));
        }

        public void DetachServer(Guid serverId)
        {
            Send(new DetachServerRequest(ServerUrl, AuthInfo, serverId));
        }

        public void EmergencyCreateStorage(string storageUrl, Guid storageId)
        {
            Send(new EmergencyCreateStorageRequest(ServerUrl, AuthInfo, storageUrl, storageId));
        }

        public void DeactivateStorage()
        {
            Send(new DeactivateStorageRequest(ServerUrl, AuthInfo));
        }

        public void SendAttachSystemToStorage(CommonConfig attachedConfig)
        {
            Send(new AttachSystemToStorageRequest(ServerUrl, AuthInfo, attachedConfig));
        }

        public void ModifyStorageLocation(AuthInfo superAuth, string storageUrl, Guid storageId, string initiatorName)
        {
            Send(new ModifyStorageLocationRequest(ServerUrl, AuthInfo, superAuth, storageUrl, storageId, initiatorName));
        }

        public ServerAttachmentStatus ReceiveServerAttachmentStatus(Guid serverId)
        {
            return ((Box<ServerAttachmentStatus>)Send(new ServerAttachmentStatusRequest(ServerUrl, AuthInfo, serverId))).Value;
        }

        public VideowallConfig GetVideowallConfig()
        {
            return (VideowallConfig)Send(new VideowallConfigRequest(ServerUrl, AuthInfo, null));
        }

        public void SaveVideowallConfig(VideowallConfig config)
        {
            Send(new VideowallConfigRequest(ServerUrl, AuthInfo, config ?? new VideowallConfig()));
        }

        private object Send(ServerRequest request)
        {
            try
            {
                return ServerRequestSender.Send(request, TimeoutMs);
            }
            catch (Exception e)
            {
                throw Translate(e);
            }
        }

        /// <summary>The provider's exception for a failure of a request.</summary>
        public static ConfigProviderException Translate(Exception e)
        {
            var providerException = e as ConfigProviderException;
            if (providerException != null)
                return providerException;
            if (e is ServerNotAuthentificatedException)
                return new ConfigProviderAuthException(e.Message);
            if (e is ServerLicenseException)
                return new ConfigProviderLicenceException(e.Message);
            if (e is ServerAccessDeniedException)
                return new ConfigProviderUserBlockedException(e.Message);
            if (e is WebException)
                return new ConfigProviderServConnException(e.Message);
            return new ConfigProviderException(e.Message);
        }
    }

    /// <summary>Where a client takes the configuration from.</summary>
    public enum ClientsConfigPriority
    {
        Server,
    }

    /// <summary>
    /// The base config provider of a client: the storage's id and address, the user's config and the plans, asked of
    /// one server with one login.
    /// </summary>
    public class ConfigProvider
    {
        private readonly ConfigProviderRequestSender _sender;

        public ConfigProvider(string serverUrl, AuthInfo authInfo, int timeoutMs = ConfigProviderRequestSender.DefaultTimeoutMs)
        {
            _sender = new ConfigProviderRequestSender(serverUrl, authInfo, timeoutMs);
        }

        public string ServerUrl
        {
            get { return _sender.ServerUrl; }
        }

        public AuthInfo AuthInfo
        {
            get { return _sender.AuthInfo; }
        }

        public Guid GetStorageId()
        {
            return _sender.GetStorageId();
        }

        public string GetStorageUrl(bool logOriginalException)
        {
            return _sender.GetStorageUrl(logOriginalException);
        }

        /// <summary>The configuration as the user sees it.</summary>
        public CommonConfig GetSingleUserConfig()
        {
            return _sender.GetFullConfig();
        }

        /// <summary>The configuration as the user sees it, taken from the server (the only source the clients ask).</summary>
        public CommonConfig GetSingleUserConfig(ClientsConfigPriority priority)
        {
            return GetSingleUserConfig();
        }

        public byte[] GetPlan(Guid imageId)
        {
            return _sender.GetPlan(imageId);
        }

        /// <summary>The ids among planIds whose images the storage does not have.</summary>
        public List<Guid> GetNonExistedPlans(List<Guid> planIds)
        {
            var missing = new List<Guid>();
            foreach (var planId in planIds)
            {
                if (_sender.GetPlan(planId) == null)
                    missing.Add(planId);
            }
            return missing;
        }
    }

    /// <summary>The loggers and checks that the multi-server operations of the configurator share.</summary>
    public static class ConfigProviderUtils
    {
        public static readonly IMcLogger ActionLogger = Logger.CreateLogger("MultiServerActions");
        public static readonly IMcLogger MergeActionLogger = Logger.CreateLogger("MergeSystemsActions");
        public static readonly IMcLogger MakeMainActionLogger = Logger.CreateLogger("MakeMainServerActions");
        public static readonly IMcLogger UnbindActionLogger = Logger.CreateLogger("UnbindServerActions");

        /// <summary>Throws when the server at serverUrl is not the one of id serverId (or does not answer).</summary>
        public static void CheckServerIdOnAddress(string serverUrl, Guid serverId)
        {
            ServerInfo serverInfo;
            try
            {
                serverInfo = (ServerInfo)ServerRequestSender.Send(new ServerInfoRequest(serverUrl));
            }
            catch (Exception e)
            {
                throw ConfigProviderRequestSender.Translate(e);
            }
            if (serverInfo == null || serverInfo.ServerId != serverId)
                throw new ConfigProviderException("The server at " + serverUrl + " is not the server " + serverId);
        }

        /// <summary>Throws when the server still reaches an active storage after it was detached.</summary>
        public static void CheckServerWasDetachedFromSystem(ConfigProviderRequestSender requestSender)
        {
            StorageStatus status;
            try
            {
                status = requestSender.GetStorageStatus();
            }
            catch (ConfigProviderException)
            {
                return;
            }
            if (status.IsActive && requestSender.GetStorageId() != ((ServerInfo)ServerRequestSender.Send(new ServerInfoRequest(requestSender.ServerUrl))).ServerId)
                throw new ConfigProviderException("The server " + requestSender.ServerUrl + " was not detached from its system");
        }

        /// <summary>Throws when the two addresses do not lead to the same server.</summary>
        public static void CheckServersAreEqual(string serverUrl1, string serverUrl2)
        {
            var first = (ServerInfo)ServerRequestSender.Send(new ServerInfoRequest(serverUrl1));
            var second = (ServerInfo)ServerRequestSender.Send(new ServerInfoRequest(serverUrl2));
            if (first == null || second == null || first.ServerId != second.ServerId)
                throw new ConfigProviderException(serverUrl1 + " and " + serverUrl2 + " are not the same server");
        }

        /// <summary>Logs the failure (when asked) and throws it as the provider's exception (when asked).</summary>
        public static void FindAndLogExceptionAndThrow(Exception e, string message, bool log, bool rethrow)
        {
            if (log)
                ActionLogger.LogException(e, message);
            if (rethrow)
                throw ConfigProviderRequestSender.Translate(e);
        }
    }
}
