using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>The live channels of this server, as the config storage's commands reach them.</summary>
public interface IVideoServerBehaviour
{
    /// <summary>The live channel, or null when this server runs no such channel.</summary>
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}

/// <summary>The live channels of the server's channel manager (IRtChannelsProvider).</summary>
internal class VideoServerBehaviour : IVideoServerBehaviour, IService
{
    private readonly IRtChannelsProvider _rtChannelsProvider;

    public VideoServerBehaviour(IRtChannelsProvider rtChannelsProvider)
    {
        _rtChannelsProvider = rtChannelsProvider;
    }

    public RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo)
    {
        return _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
    }
}
