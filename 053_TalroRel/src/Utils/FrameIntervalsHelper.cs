/*
 * Estimates a stream's frame rate from channel statistics fetched from the gateway server, using
 * 30 fps when no positive interval is available, and scales it by playback speed in archive mode.
 */
namespace TalroRel.Utils
{
    using System;
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.RealTimeFrameProviding.Statistics;

    internal class FrameIntervalsHelper
    {
        /// <summary>
        /// A 40 ms interval gives 25 fps. In archive mode at speed 1.5 this becomes Ceiling(37.5) =
        /// 38. With no statistics, speed 2 gives 60.
        /// </summary>
        public static double GetAvgFrameInterval(GetFrameIntervalParameters parameters)
        {
            var defaultFps = 30.0;
            if (TryGetAvgFrameIntervalMs(parameters, out var frameIntervalMs) && frameIntervalMs > 0)
            {
                defaultFps = 1000.0 / frameIntervalMs;
            }

            if (parameters.IsArchiveMode)
            {
                defaultFps = Math.Ceiling(parameters.ArchiveSpeed * defaultFps);
            }

            return defaultFps;
        }

        /// <summary>
        /// Any failure, including a missing server builder, is logged and returns false with the
        /// interval left at 0.
        /// </summary>
        private static bool TryGetAvgFrameIntervalMs(GetFrameIntervalParameters parameters, out double avgFrameIntervalMs)
        {
            avgFrameIntervalMs = 0;
            try
            {
                if (!GatewayServerBuilder.TryGatewayServerBuilder(out var serverBuilder))
                {
                    throw new GardalorException("null reference gateway server builder, get frame interval");
                }

                var request = new ChannelStatisticsRequest(serverBuilder.GetServerUrl(), parameters.ChannelId, parameters.User) { TimeoutMs = 15000 };
                using (var channelApi = new ChannelStatisticsApi(request))
                {
                    if (channelApi.Exec() is ChannelStatistics channelStatistics && channelStatistics.TryGetStreamStatistics(parameters.StreamType, out var streamStats))
                    {
                        // In archive mode at speed 2 or more, or when playing backward, the
                        // average GOV interval is used instead of the per-frame interval.
                        return parameters.IsArchiveMode && (parameters.ArchiveSpeed >= 2 || !parameters.ArchiveIsForward)
                            ? streamStats.TryGetAvgGovIntervalMs(out avgFrameIntervalMs)
                            : streamStats.TryGetAvgFramesIntervalMs(out avgFrameIntervalMs);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "channel avg frame interval statistics from server");
            }

            return false;
        }
    }
}
