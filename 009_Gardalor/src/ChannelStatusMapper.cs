/*
 * Turns a config channel into its live status: CameraStatisticFactory computes the statistics from
 * the channel, the current video server and the real-time channel provider, and the result's
 * fields are copied into a RestChannelStatus for the JSON reply.
 */
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using Gardalor.ClientServer.Rest.Objects.Channels;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ClientServer;
using Gardalor.Monitoring;

class ChannelStatusMapper
{
    private readonly IVideoServerProvider _videoServerProvider;
    private readonly IRtChannelsProvider _rtChannelsProvider;

    public ChannelStatusMapper(IVideoServerProvider videoServerProvider, IRtChannelsProvider rtChannelsProvider)
    {
        _videoServerProvider = videoServerProvider;
        _rtChannelsProvider = rtChannelsProvider;
    }

    public RestChannelStatus ToRestChannelsStatus(SecChannel secChannel)
    {
        // The video server is fetched on every call rather than stored, so each status request
        // uses whichever server the provider returns at that moment.
        var videoServer = _videoServerProvider.GetInitedVideoServer();


        var channelStatistic = CameraStatisticFactory.GetCameraStatistic(secChannel, videoServer, _rtChannelsProvider);

        return new RestChannelStatus
        {
            Id = channelStatistic.Id,
            Name = channelStatistic.Name,
            AltEnabled = channelStatistic.AltEnabled,
            ReceiveVideoMbps = channelStatistic.ReceiveVideoMbps,
            ReceiveAltVideoMbps = channelStatistic.ReceiveAltVideoMbps,
            WriteVideoMbps = channelStatistic.WriteVideoMbps,
            Status = channelStatistic.Status
        };
    }
}
