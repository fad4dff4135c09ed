using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>The live channel of a channel's definition for a view (the channel provider builds or reuses it).</summary>
    public static class RealTimeCameraChannelCreator
    {
        public static RealTimeCameraChannel CreateRtChannel(IRtChannelsProvider provider, SecChannel channel)
        {
            return provider.GetRealTimeCameraChannel(channel.Id);
        }
    }
}
