using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommonTools.DataQueue;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Events;
using Gardalor.GUI.Authentication;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using Gardalor.Util;

namespace Gardalor.GUI
{
    /// <summary>
    /// What the client hands its plug-ins (IPluginClientToolSet): the configuration and the archive as the client reads
    /// them, names of things, image resizing, commands to the plug-ins' analysts on the channels' servers
    /// (ExecutePluginCommandRequest) and the events of the client's real-time channels.
    /// </summary>
    public class PluginClientToolSet : IPluginClientToolSet
    {
        private readonly IChannelToServerInfoProvider _channelToServerInfoProvider;
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly Guid _clientId = Guid.NewGuid();
        private readonly Dictionary<Guid, EventsSubscription> _eventsSubscriptions = new Dictionary<Guid, EventsSubscription>();

        public PluginClientToolSet(IChannelToServerInfoProvider channelToServerInfoProvider, IArchiveEventsReader archiveEventsReader,
            ICommonConfigReader commonConfigReader, IRtChannelsProvider rtChannelsProvider, IImageResizer imageResizer)
        {
            if (channelToServerInfoProvider == null)
                throw new ArgumentNullException("channelToServerInfoProvider");
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            _channelToServerInfoProvider = channelToServerInfoProvider;
            _commonConfigReader = commonConfigReader;
            _rtChannelsProvider = rtChannelsProvider;
            ArchiveEventsReader = archiveEventsReader;
            ImageResizer = imageResizer;
            ConfigReader = new ClientPluginsConfigReader(commonConfigReader);
            ToStringConverter = new ClientToStringConverter(commonConfigReader);
        }

        /// <summary>The tool set of a client program without real-time channels (a player): the channels' servers from the factory.</summary>
        public PluginClientToolSet(IChannelToServerInfoProviderFactory channelToServerInfoProviderFactory, IArchiveEventsReader archiveEventsReader,
            ICommonConfigReader commonConfigReader, IImageResizer imageResizer)
            : this(channelToServerInfoProviderFactory.GetChannelToServerInfoProvider(), archiveEventsReader, commonConfigReader, null, imageResizer)
        {
        }

        /// <summary>The super user, or a user whose group may edit the analyst plug-ins from the client.</summary>
        public bool CanAccessEditingAnalystPluginsInClient
        {
            get
            {
                if (CachedQuickLoginUserInfoRepository.GetAuthInfo() == null)
                    return false;
                var user = CachedQuickLoginUserInfoRepository.GetUser();
                return user == null || (user.Group != null && user.Group.CanAccessEditingAnalystPluginsInClient);
            }
        }

        public IPluginsConfigReader ConfigReader { get; private set; }

        public IArchiveEventsReader ArchiveEventsReader { get; private set; }

        public IToStringConverter ToStringConverter { get; private set; }

        public IImageResizer ImageResizer { get; private set; }

        /// <summary>The client's screens; a client without viewing screens (the configurator) has none.</summary>
        public IGuiScreensInteractionController InteractionController
        {
            get { return null; }
        }

        /// <summary>
        /// Sends the command to the plug-in's analysts of the channels (all channels of the configuration for null), one
        /// request to each channel's server; a server that fails gives null for its channels.
        /// </summary>
        public Dictionary<Guid, object> SendChannelsCommand(Guid pluginId, List<Guid> channelsId, object cmdObj)
        {
            var channels = channelsId;
            if (channels == null)
            {
                var config = _commonConfigReader.GetCommonConfig();
                channels = config == null ? new List<Guid>() : config.ChannelsConfig.SecChannels.Select(c => c.Id).ToList();
            }
            var results = new Dictionary<Guid, object>();
            var objectBytes = SerializationHelper.Serialize(cmdObj);
            foreach (var server in channels.GroupBy(_channelToServerInfoProvider.GetServerUrl))
            {
                var serverChannels = server.ToList();
                try
                {
                    if (server.Key == null)
                        throw new GardalorException("The configuration names no server for the channels " + string.Join(", ", serverChannels));
                    var request = new ExecutePluginCommandRequest(server.Key, _channelToServerInfoProvider.GetAuthInfo(serverChannels[0]),
                        new PluginCommand(_clientId, pluginId, serverChannels, objectBytes));
                    var answer = ServerRequestSender.Send(request) as Dictionary<Guid, object>;
                    foreach (var channelId in serverChannels)
                    {
                        object result;
                        results[channelId] = answer != null && answer.TryGetValue(channelId, out result) ? result : null;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "The command of plug-in " + pluginId + " to the server " + server.Key);
                    foreach (var channelId in serverChannels)
                        results[channelId] = null;
                }
            }
            return results;
        }

        /// <summary>
        /// Hands the events of the client's real-time channel to the handler, until it is set again for the same subscriber
        /// (a null handler ends the subscription).
        /// </summary>
        public void SetEventsHandler(Guid subscrId, Guid channelId, EventsHandler eventsHandler)
        {
            EventsSubscription old;
            lock (_eventsSubscriptions)
            {
                if (_eventsSubscriptions.TryGetValue(subscrId, out old))
                    _eventsSubscriptions.Remove(subscrId);
            }
            if (old != null)
                old.Dispose();
            var channel = eventsHandler == null || _rtChannelsProvider == null ? null : _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
            if (channel == null)
                return;
            var subscription = new EventsSubscription(subscrId, channel, eventsHandler);
            lock (_eventsSubscriptions)
                _eventsSubscriptions[subscrId] = subscription;
            subscription.Start();
        }

        /// <summary>One subscriber's events of one channel, handed over on a thread of its own.</summary>
        private sealed class EventsSubscription : IDisposable
        {
            private readonly Guid _id;
            private readonly RealTimeCameraChannel _channel;
            private readonly EventsHandler _handler;
            private readonly DataQueue<CoreEvent> _queue = new DataQueue<CoreEvent>(100);
            private volatile bool _stopped;

            public EventsSubscription(Guid id, RealTimeCameraChannel channel, EventsHandler handler)
            {
                _id = id;
                _channel = channel;
                _handler = handler;
            }

            public void Start()
            {
                new Thread(Run) { IsBackground = true, Name = "Plug-in events " + _channel.ChannelId }.Start();
                _channel.AttachEventQueue(_id, _queue);
                _channel.StartEventsProcessing();
            }

            private void Run()
            {
                while (!_stopped)
                {
                    var coreEvent = _queue.Dequeue(200);
                    if (coreEvent == null || _stopped)
                        continue;
                    try
                    {
                        _handler(coreEvent.ChannelId, coreEvent.RawEvent, coreEvent.EventCategory == EventCategories.Alarm);
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, "A plug-in's handler of the events of channel " + _channel.ChannelId);
                    }
                }
            }

            public void Dispose()
            {
                _stopped = true;
                _channel.DetachEventQueue(_id);
                _queue.Dispose();
            }
        }
    }

    /// <summary>The names of the configuration's things and of the client's plug-ins and events; false for what the client does not know.</summary>
    public class ClientToStringConverter : IToStringConverter
    {
        private readonly ICommonConfigReader _commonConfigReader;

        public ClientToStringConverter(ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        private static bool Found(string name, out string result)
        {
            result = name;
            return name != null;
        }

        private CommonConfig Config
        {
            get { return _commonConfigReader.GetCommonConfig(); }
        }

        private SecChannel Channel(Guid channelId)
        {
            var config = Config;
            return config == null ? null : config.ChannelsConfig.GetChannel(channelId);
        }

        private static string PluginName(Dictionary<Guid, PluginDefinition> plugins, Guid id)
        {
            PluginDefinition plugin;
            return plugins.TryGetValue(id, out plugin) ? plugin.PluginName : null;
        }

        public bool TryConvertToChannelName(Guid channelId, out string result)
        {
            var channel = Channel(channelId);
            return Found(channel == null ? null : channel.Name, out result);
        }

        public bool TryConvertToEventName(Guid eventId, out string result)
        {
            EventDescription description;
            return Found(PluginManager.Instance.EventDescriptions.TryGetValue(eventId, out description) ? description.GUIName : null, out result);
        }

        public bool TryConvertToEventProcessorName(Guid eventProcessorId, out string result)
        {
            return Found(PluginName(PluginManager.Instance.AvailableClientPlugins, eventProcessorId), out result);
        }

        public bool TryConvertToAnalystName(Guid analystId, out string result)
        {
            return Found(PluginName(PluginManager.Instance.AvailableAnalystPlugins, analystId)
                         ?? PluginName(PluginManager.Instance.AvailableMotionDetectPlugins, analystId), out result);
        }

        public bool TryConvertToUserName(Guid userId, out string result)
        {
            var config = Config;
            var user = config == null ? null : config.Users.FirstOrDefault(u => u.Id == userId);
            return Found(user == null ? null : user.Name, out result);
        }

        public bool TryConvertToChannelStreamTypeName(Gardalor.IpDevices.ChannelStreamTypes channelStreamType, out string result)
        {
            return Found(GUISDK.Helpers.EnumExtensions.GetLocalizedDescription(channelStreamType), out result);
        }

        public bool TryConvertToVideoAnalystZoneName(Guid videoAnalystZoneId, Guid ownerChannelId, Guid ownerEventTypeId, out string zoneName)
        {
            var channel = Channel(ownerChannelId);
            var zone = channel == null ? null : channel.Zones.FirstOrDefault(z => z.ZoneId == videoAnalystZoneId);
            return Found(zone == null ? null : zone.Name, out zoneName);
        }

        public bool TryConvertToVideoAnalystZoneNameWithPredifiendChannelId(Guid videoAnalystZoneId, out string zoneName)
        {
            var config = Config;
            var zone = config == null ? null : config.ChannelsConfig.SecChannels.SelectMany(c => c.Zones).FirstOrDefault(z => z.ZoneId == videoAnalystZoneId);
            return Found(zone == null ? null : zone.Name, out zoneName);
        }

        public bool TryConvertToServerName(Guid serverId, out string result)
        {
            var config = Config;
            var server = config == null ? null : config.GetServer(serverId);
            return Found(server == null ? null : server.Name, out result);
        }

        public bool TryConvertToServerIp(Guid serverId, out string result)
        {
            var config = Config;
            var server = config == null ? null : config.GetServer(serverId);
            return Found(server == null ? null : server.Ip, out result);
        }

        public bool TryConverToSubSystemName(SubSystemTypes subSystemType, out string result)
        {
            return Found(GUISDK.Helpers.EnumExtensions.GetLocalizedDescription(subSystemType), out result);
        }

        public bool TryConvertToEventInitiatorTypeName(EventInitiatorTypes eventInitiatorTypes, out string result)
        {
            return Found(GUISDK.Helpers.EnumExtensions.GetLocalizedDescription(eventInitiatorTypes), out result);
        }

        public bool TryConvertToArchiveMarkName(Guid archiveMarkCategoryId, out string result)
        {
            var config = Config;
            var category = config == null || config.ArchiveMarkCategories == null ? null : config.ArchiveMarkCategories.FirstOrDefault(c => c.Id == archiveMarkCategoryId);
            return Found(category == null ? null : category.Name, out result);
        }
    }
}
