/*
 * Reads and writes a channel's owner, reserved and replication server ids in
 * config.ChannelsBindings. Writing checks each supplied id against the config's servers and
 * assigns it, then validates the combined binding in CheckBindings.
 */
using System;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects.Channels;
using Gardalor.Config;

class ServerBindingsSettingsManager
{
    public RestServerBindingsSettings ToRestServerBindingsSettings(CommonConfig config, Guid channelId)
    {
        ChannelBindings bind = config.ChannelsBindings[channelId];
        return new RestServerBindingsSettings
        {
            OwnerServerId = bind.ServerId,
            ReservedServerId = bind.ReservedServerId,
            ReplicationServerId = bind.ReplicationServerId
        };
    }

    /// <summary>
    /// Null fields keep their value. The owner must be a known server, while reserved and
    /// replication ids may be Guid.Empty, which is stored without a lookup.
    /// </summary>
    public void ModifyConfig(CommonConfig config, Guid channelId, RestServerBindingsSettings settings)
    {
        ChannelBindings cb = config.ChannelsBindings[channelId];

        if (settings.OwnerServerId != null)
        {
            if (!config.HasServer((Guid)settings.OwnerServerId))
            {
                throw new RestParsingException($"value of {nameof(settings.OwnerServerId)} is not found in config");
            }
            cb.ServerId = (Guid)settings.OwnerServerId;
        }
        if (settings.ReservedServerId != null)
        {
            if (((Guid)settings.ReservedServerId != Guid.Empty) && (!config.HasServer((Guid)settings.ReservedServerId)))
            {
                throw new RestParsingException($"value of {nameof(settings.ReservedServerId)} is not found in config");
            }
            cb.ReservedServerId = (Guid)settings.ReservedServerId;
        }
        if (settings.ReplicationServerId != null)
        {
            if (((Guid)settings.ReplicationServerId != Guid.Empty) && (!config.HasServer((Guid)settings.ReplicationServerId)))
            {
                throw new RestParsingException($"value of {nameof(settings.ReplicationServerId)} is not found in config");
            }
            cb.ReplicationServerId = (Guid)settings.ReplicationServerId;
        }

        // Validates only after all assignments, so on failure the binding has already been
        // changed.
        CheckBindings(cb, settings);
    }
    /// <summary>
    /// The owner must be set and must differ from both other ids. For example, owner A with
    /// reserved A throws, while owner A with reserved and replication both Guid.Empty passes.
    /// </summary>
    private void CheckBindings(ChannelBindings channelsBinding, RestServerBindingsSettings settings)
    {
        if (channelsBinding == null)
        {
            throw new ArgumentNullException(nameof(channelsBinding));
        }
        if (channelsBinding.ServerId == Guid.Empty)
        {
            throw new RestParsingException($"value of {nameof(settings.OwnerServerId)} is empty");
        }
        if (channelsBinding.ServerId == channelsBinding.ReservedServerId)
        {
            throw new RestParsingException($"value of {nameof(settings.OwnerServerId)} can not be equal to value of {nameof(settings.ReservedServerId)}");
        }
        if (channelsBinding.ServerId == channelsBinding.ReplicationServerId)
        {
            throw new RestParsingException($"value of {nameof(settings.OwnerServerId)} can not be equal to value of {nameof(settings.ReplicationServerId)}");
        }
    }
}
