using System;
using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// The main server's gathering of its channels' stream statistics (the decoding service's streams of the server's
    /// configuration) while it runs; Terminate ends it. The statistics themselves are read from the channels
    /// (RealTimeCameraChannel.GetStreamsStatistics) by those who ask.
    /// </summary>
    public class StreamStatisticsUpdater
    {
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly Func<CommonConfig> _getCommonConfig;

        public StreamStatisticsUpdater(IFrameDecodingService frameDecodingService, Guid serverId, Func<CommonConfig> getCommonConfig)
        {
            _frameDecodingService = frameDecodingService;
            _getCommonConfig = getCommonConfig;
            ServerId = serverId;
        }

        public Guid ServerId { get; private set; }

        public bool IsTerminated { get; private set; }

        public void Terminate()
        {
            IsTerminated = true;
        }
    }
}
