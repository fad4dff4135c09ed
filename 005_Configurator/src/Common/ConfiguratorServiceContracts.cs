using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Configurator.TabCameras.TestConnection;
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
}
