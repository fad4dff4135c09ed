using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The live channels of a program (the main server, the mobile gateway, the configurator): who serves a
    /// request asks it for the channel of a camera. The program's channel manager implements it and raises the
    /// events when it adds, removes, stops or starts a channel.
    /// </summary>
    public interface IRtChannelsProvider
    {
        bool IsRealTimeCameraChannelExist(Guid channelId);

        /// <summary>The live channel of the camera, or null.</summary>
        RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);

        IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels();

        event Action<Guid> RtChannelAdded;

        event Action<Guid> RtChannelRemoving;

        event Action<Guid> RtChannelRemoved;

        event Action<Guid> RtChannelStoped;

        event Action<Guid> RtChannelStarted;
    }

    /// <summary>
    /// The main server's channel manager: it builds the channels of the configuration, starts and stops them.
    /// </summary>
    public interface IRtChannelsController : IRtChannelsProvider
    {
        /// <summary>Builds the channel of the configuration's camera without starting it.</summary>
        void AddRtChannel(Guid channelId);

        void StartRtChannel(Guid channelId);

        void StopRtChannel(Guid channelId);

        void RemoveRtChannel(Guid channelId);

        void RemoveAllRtChannels();
    }
}
