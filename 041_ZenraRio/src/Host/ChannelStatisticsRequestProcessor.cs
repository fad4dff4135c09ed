using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;

/// <summary>
/// A channel's live statistics (the frame and key-frame intervals of its streams, as its frames come), which the
/// gateway asks for a channel's frame rate.
/// </summary>
[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
public class ChannelStatisticsRequestProcessor : SingleObjectRequestProcessor<ChannelStatisticsRequest, ChannelStatistics>
{
    private readonly IRtChannelsProvider _channels;

    public ChannelStatisticsRequestProcessor(IRtChannelsProvider channels)
    {
        _channels = channels;
    }

    protected override ChannelStatistics ProcessAndGetResult(ChannelStatisticsRequest request)
    {
        var channel = _channels.GetRealTimeCameraChannel(request.ChannelId);
        if (channel == null)
            throw new GardalorException("The server has no live channel " + request.ChannelId);
        return channel.GetStreamsStatistics();
    }
}
