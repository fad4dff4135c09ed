using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Configurator.TabCameras.TestConnection;
using Configurator.TabServers;
using ValidationResult = GUISDK.Validators.ValidationResult;

namespace Configurator
{
    /// <summary>What the current user may change of a channel: its settings and its servers.</summary>
    internal interface IAccessRightProvider
    {
        bool CanCurrentUserModifyChannelSettings(Guid channelId);

        bool CanCurrentUserModifyGeneralServer(Guid channelId);

        bool CanCurrentUserModifyReplicationServer(Guid channelId);

        bool CanCurrentUserModifyReservedServer(Guid channelId);
    }
}

namespace Configurator.Common
{
    /// <summary>The connection-test state and the settings checks of each channel of the edited config.</summary>
    internal interface IChannelsTestingStatusStorage
    {
        Task InitAllStatusesAsync();

        void UpdateChannelValidationStatus(Guid channelId);

        void AddNewChannel(Guid channelId);

        void ChangeChannelTestingStatus(Guid channelId, ChannelConnectionTestStatus newStatus);

        ValidationResult GetChannelValidationResult(Guid channelId);

        ChannelConnectionTestStatus GetChannelTestingStatus(Guid channelId);
    }

    /// <summary>The checks of one part of the settings, and their change.</summary>
    internal interface IValidationResultProvider
    {
        event Action ValidationResultChanged;

        List<ValidationResult> GetValidationResults();
    }

    /// <summary>Opens the settings of a server of the system.</summary>
    internal interface IServerSettingsModifier
    {
        void ChangeServerSettings(Guid serverId, bool? isReplicationServer, CommonConfig config, Credentials credentials, DisabledFeaturesInfo disabledFeaturesInfo);
    }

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
