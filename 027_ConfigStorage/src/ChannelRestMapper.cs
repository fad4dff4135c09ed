/*
 * Converts channel entries of a CommonConfig into REST channel objects at three levels of detail,
 * and applies a RestChannel back onto the config. The read methods look the channel up by id and
 * find its parent SecObject by searching the tree under RootSecObject. They hand the server
 * bindings, connection, archive and analyze sections to helper mappers. ModifyConfig either finds
 * the channel or creates it under a parent object. It then patches the plain fields, the bindings,
 * the parent object and the three settings sections, in that order.
 */
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects.Channels;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels;
using System;

internal class ChannelRestMapper
{
    /// <summary>
    /// The helper mappers are created once per ChannelRestMapper and reused for every call, each
    /// handling one section of a channel.
    /// </summary>
    private readonly AnalyzeSettingsMapper _mdSettingsManager;
    private readonly ArchiveSettingsMapper _archiveSettingsManager;
    private readonly ChannelSettingsMapper _connectionSettingsManager;
    private readonly ServerBindingsSettingsManager _serverBindingsSettingsManager = new ServerBindingsSettingsManager();
    /// <summary>
    /// The same DeviceCapabilities instance is passed to both the archive mapper and the connection
    /// mapper, and the motion detector mapper is wrapped by the analyze mapper.
    /// </summary>
    public ChannelRestMapper(DeviceCapabilities archiveSupportChecker)
    {
        MotionDetectorMapper motionDetectorMapper = new MotionDetectorMapper();
        _mdSettingsManager = new AnalyzeSettingsMapper(motionDetectorMapper);
        _archiveSettingsManager = new ArchiveSettingsMapper(archiveSupportChecker);
        _connectionSettingsManager = new ChannelSettingsMapper(archiveSupportChecker);
    }

    public RestChannel ToRestChannel(CommonConfig config, Guid channelId)
    {
        SecChannel channel = config.ChannelsConfig.GetChannel(channelId);
        if (channel == null)
        {
            //Config does not contain channel with such Id.
            throw new RestUnknownException($"channel ({channelId}) is not found in config");
        }
        // The parent is the SecObject whose channels contain this id, and its Id is reported as
        // ParentSecObjectId.
        SecObject rodObject = config.ChannelsConfig.RootSecObject.FindSecObjectContainingChannelId(channel.Id);
        return new RestChannel
        {
            Id = channel.Id,
            Disabled = channel.IsDisabled,
            Name = channel.Name,
            ServerBindingsSettings = _serverBindingsSettingsManager.ToRestServerBindingsSettings(config, channelId),
            ParentSecObjectId = rodObject.Id,
            Description = channel.Description,

            ConnectionSettings = _connectionSettingsManager.ToRestConnectionSettings(channel),
            ArchiveSettings = _archiveSettingsManager.ToRestArchiveSettings(channel),
            AnalyzeSettings = _mdSettingsManager.ToRestAnalyzeSettings(channel)
        };
    }

    /// <summary>
    /// Uses the same lookup and error as ToRestChannel, but leaves out the description and the
    /// three settings sections.
    /// </summary>
    public RestChannelDescription ToRestChannelDescription(CommonConfig config, Guid channelId)
    {
        SecChannel channel = config.ChannelsConfig.GetChannel(channelId);
        if (channel == null)
        {
            //Config does not contain channel with such Id.
            throw new RestUnknownException($"channel ({channelId}) is not found in config");
        }
        SecObject rodObject = config.ChannelsConfig.RootSecObject.FindSecObjectContainingChannelId(channel.Id);
        return new RestChannelDescription
        {
            Id = channel.Id,
            Disabled = channel.IsDisabled,
            Name = channel.Name,
            ServerBindingsSettings = _serverBindingsSettingsManager.ToRestServerBindingsSettings(config, channelId),
            ParentSecObjectId = rodObject.Id
        };
    }

    /// <summary>
    /// Needs no bindings or parent lookup, and copies only Id and Name.
    /// </summary>
    public RestChannelBriefDescription ToRestChannelBriefDescription(CommonConfig config, Guid channelId)
    {
        SecChannel channel = config.ChannelsConfig.GetChannel(channelId);
        if (channel == null)
        {
            //Config does not contain channel with such Id.
            throw new RestUnknownException($"channel ({channelId}) is not found in config");
        }
        return new RestChannelBriefDescription()
        {
            Id = channel.Id,
            Name = channel.Name
        };
    }

    /// <summary>
    /// Works as create-or-update: a null or empty field keeps the stored value. The three settings
    /// sections are the exception: a null section is replaced by a new empty object, which is
    /// written back into restChannel and passed on to its mapper.
    /// </summary>
    public void ModifyConfig(CommonConfig config, RestChannel restChannel)
    {
        if (restChannel.Id == Guid.Empty)
        {
            throw new RestParsingException($"value of {nameof(restChannel.Id)} is empty");
        }
        // When no channel has this id, CreateSecChannel adds one under its parent with an
        // automatic name, and a non-empty Name below then overrides that name.
        SecChannel channel = config.ChannelsConfig.GetChannel(restChannel.Id) ?? CreateSecChannel(config, restChannel);

        channel.Id = restChannel.Id;
        if (restChannel.Disabled != null)
        {
            channel.IsDisabled = (bool)restChannel.Disabled;
        }
        if (!string.IsNullOrEmpty(restChannel.Name))
        {
            channel.Name = restChannel.Name;
        }
        if (restChannel.ServerBindingsSettings != null)
        {
            // Bindings are addressed by restChannel.Id, which equals channel.Id here for both
            // found and newly created channels.
            _serverBindingsSettingsManager.ModifyConfig(config, restChannel.Id, restChannel.ServerBindingsSettings);
        }
        // Runs after creation, so a new channel already sits inside a SecObject and the search in
        // ModifyOwnerSecObject can find it.
        ModifyOwnerSecObject(config, channel, restChannel);
        if (!string.IsNullOrEmpty(restChannel.Description))
        {
            channel.Description = restChannel.Description;
        }

        if (restChannel.ConnectionSettings == null)
        {
            // Заглушка для сброса настроек соединения к дефолтным значениям.
            // Clients передает NULL settings, чтобы сбросить их все к дефолтным значениям.
            restChannel.ConnectionSettings = new RestConnectionSettings();
        }
        _connectionSettingsManager.ModifySecChannel(channel, restChannel.ConnectionSettings);

        if (restChannel.ArchiveSettings == null)
        {
            // Заглушка для сброса настроек архивов к дефолтным значениям.
            // Clients передает NULL settings, чтобы сбросить их все к дефолтным значениям.
            restChannel.ArchiveSettings = new RestArchiveSettings();
        }
        _archiveSettingsManager.ModifySecChannel(channel, restChannel.ArchiveSettings);

        if (restChannel.AnalyzeSettings == null)
        {
            // Заглушка для сброса настроек анализа.
            // Clients передает NULL settings, чтобы сбросить их все к дефолтным значениям.
            restChannel.AnalyzeSettings = new RestAnalyzeSettings();
        }
        if (restChannel.AnalyzeSettings != null)
        {
            _mdSettingsManager.ModifySecChannel(channel, restChannel.AnalyzeSettings);
        }
    }

    /// <summary>
    /// Requires a non-empty Id, ConnectionSettings and a non-empty ModelId, which becomes
    /// DevTypeId. If any of these is missing it throws RestParsingException before the config is
    /// touched.
    /// </summary>
    private SecChannel CreateSecChannel(CommonConfig config, RestChannel restChannel)
    {
        if (restChannel.Id == Guid.Empty)
        {
            throw new RestParsingException($"value of {nameof(restChannel.Id)} is empty");
        }
        if (restChannel.ConnectionSettings == null)
        {
            throw new RestParsingException("value of ConnectionSettings is empty");
        }
        if (restChannel.ConnectionSettings.ModelId == Guid.Empty)
        {
            throw new RestParsingException("value of ConnectionSettings.ModelId is empty");
        }
        SecChannel channel = new SecChannel { DevTypeId = restChannel.ConnectionSettings.ModelId, Id = restChannel.Id };
        //Only at this moment. Channel should be added to config after modifying in order to correcty call Master.FillDefaultActionsForSecChannel(_channel);
        var masterServ = new ChannelDefaults(config.ChannelsConfig);
        channel.Name = masterServ.getNextAutomaticChannelName();

        // A null or empty ParentSecObjectId falls back to the root object, and any other id must
        // already exist in the config or the method throws.
        Guid parentSecObjectId = restChannel.ParentSecObjectId ?? Guid.Empty;
        if (parentSecObjectId == Guid.Empty)
        {
            parentSecObjectId = config.ChannelsConfig.RootSecObject.Id;
        }
        if (!config.ChannelsConfig.HasSecObject(parentSecObjectId))
        {
            throw new RestParsingException($"value of {nameof(restChannel.ParentSecObjectId)} ({parentSecObjectId}) is incorrect (config doesn't contain this SecObject)");
        }

        SecObject parentSecObject = config.ChannelsConfig.GetSecObject(parentSecObjectId);
        config.ChannelsConfig.AddChannel(parentSecObject, channel);
        // Listeners are notified right after the channel is added, before its default actions are
        // filled in.
        config.NotifyChannelsConfigChanged();

        masterServ.FillDefaultActionsForSecChannel(channel);

        return channel;
    }
    /// <summary>
    /// Moves the channel to the SecObject named by ParentSecObjectId, and does nothing when no
    /// value is given. For example, a channel held by object A with ParentSecObjectId = B is
    /// removed from A's channels and added to B's, while ParentSecObjectId = A changes nothing.
    /// </summary>
    private void ModifyOwnerSecObject(CommonConfig config, SecChannel secChannel, RestChannel restChannel)
    {
        if (!restChannel.ParentSecObjectId.HasValue)
        {
            return;
        }
        SecObject ownedSecObject = config.ChannelsConfig.GetSecObject(restChannel.ParentSecObjectId.Value);
        if (ownedSecObject == null)
        {
            throw new RestParsingException($"field {nameof(restChannel.ParentSecObjectId)} is incorrect (SecObjectId is not found in config)");
        }
        // Looked up by restChannel.Id, so null here means no object in the tree holds the channel.
        SecObject secObject = config.ChannelsConfig.RootSecObject.FindSecObjectContainingChannelId(restChannel.Id);
        if (secObject == null)
        {
            throw new RestParsingException($"field {nameof(restChannel.ParentSecObjectId)} is incorrect (Unknown error)");
        }
        if (secObject.Id != ownedSecObject.Id)
        {
            secObject.channels.Remove(secChannel);
            ownedSecObject.channels.Add(secChannel);
        }
    }
}
