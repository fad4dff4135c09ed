using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;

namespace Backend.Tests.ConfigStorage027
{
    /// <summary>
    /// The server's live channels for the PTZ requests: each channel's commands are recorded, and its camera
    /// answers the capability query with the capabilities that the test gave it.
    /// </summary>
    public class TestChannels : IRtChannelsProvider
    {
        public static readonly ConcurrentDictionary<Guid, RealTimeCameraChannel> Channels = new ConcurrentDictionary<Guid, RealTimeCameraChannel>();

        public static Camera AddChannel(Guid channelId, PtzCapabilities capabilities)
        {
            var camera = new Camera(channelId, capabilities);
            var channel = new RealTimeCameraChannel(false, false) { ChannelId = channelId, EventReceiver = camera.Events, CommandProcessor = camera };
            channel.StartEventsProcessing();
            camera.Events.Start();
            Channels[channelId] = channel;
            return camera;
        }

        public bool IsRealTimeCameraChannelExist(Guid channelId) => Channels.ContainsKey(channelId);

        public RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId) => Channels.TryGetValue(channelId, out var channel) ? channel : null;

        public IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels() => Channels.Values;

        public event Action<Guid> RtChannelAdded { add { } remove { } }
        public event Action<Guid> RtChannelRemoving { add { } remove { } }
        public event Action<Guid> RtChannelRemoved { add { } remove { } }
        public event Action<Guid> RtChannelStoped { add { } remove { } }
        public event Action<Guid> RtChannelStarted { add { } remove { } }

        public class Camera : IChannelCommandProcessor
        {
            private readonly PtzCapabilities _capabilities;

            public Camera(Guid channelId, PtzCapabilities capabilities)
            {
                _capabilities = capabilities;
                Events = new ChannelEventReceiver(channelId);
            }

            public ChannelEventReceiver Events { get; private set; }

            public readonly BlockingCollection<RawChannelCommand> Commands = new BlockingCollection<RawChannelCommand>();

            public void ExecCommand(RawChannelCommand command, bool waitResult)
            {
                Commands.Add(command);
                if (command is GetCapabilitiesPtzCommand)
                    Events.ReceiveEvent(new PtzCapabilitiesEvent(_capabilities));
            }
        }
    }
}
