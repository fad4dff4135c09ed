using System;
using Gardalor.Config;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Configurator.TabServers;

namespace Configurator.Common
{
    /// <summary>
    /// The multi-server operations of the configurator on its system: the whole config and its revisions, saving it and
    /// the plans, the servers' addresses, detaching and attaching servers and systems, moving the storage.
    /// </summary>
    internal interface IAdvancedConfigProvider
    {
        CommonConfig GetFullConfig();

        CommonConfigInfo GetStorageConfigInfo();

        CommonConfigInfo GetSingleServerCommonConfigInfo();

        ServerAttachmentStatus GetServerAttachmentStatus(Guid serverId);

        TimedServersConnectionsInfo GetTimedServersConnectionsInfo();

        StorageStatus GetStorageStatus();

        Guid GetStorageId();

        string GetStorageUrl(bool logOriginalException);

        void AttachSystemToCurrentSystem(string attachableServerUrl, Func<Gardalor.AuthInfo> getAttachableAuthInfo, CommonConfig currentConfig, IWaitDialog waitDialog);

        bool TryFixStorageLocalAddressIfNeedAsync(CommonConfig config);

        void MakeServerMain(Guid serverId, CommonConfig config, IWaitDialog waitDialog, IUserInteractiveService userInteractiveService, IServerOperationsExecutor serverOperationsExecutor);

        void MakeCurrentServerMainFromBackup(string storageUrl);

        void MakeCurrentServerMain(string externalCurrentServerUrl, IWaitDialog waitDialog);

        void TryFixServer(Guid fixedServerId, string correctStorageUrl, CommonConfig config, IWaitDialog waitDialog, bool isRestoreStorage = false);

        void SaveConfig(CommonConfig commonConfig);

        void SavePlan(byte[] imageArray, Guid planId);

        void DetachServer(Guid serverId, IWaitDialog waitDialog);

        void SaveServerIp(Guid serverId, string newServerHostName, CommonConfig config, IWaitDialog waitDialog);

        void SaveServerPort(Guid changedServerId, int changedPort, CommonConfig config, IWaitDialog waitDialog);

        void SaveServerIpAndPort(Guid serverId, string newServerHostName, int changedPort, CommonConfig config, IWaitDialog waitDialog);
    }
}
