/*
 * Copies HLS worker settings into the inputs FrameIntervalsHelper needs, converting the stream
 * type with ToChannelStreamTypeVideo so that anything other than Alternative selects main video.
 */
namespace TalroRel.Utils
{
    using TalroRel.Hls;

    internal static class GetFrameIntervalExtensions
    {
        public static GetFrameIntervalParameters ToGetFrameIntervalParameters(this HlsWorkerParameters hlsParameters)
        {
            return new GetFrameIntervalParameters
            {
                IsArchiveMode = hlsParameters.IsArchiveMode,
                ArchiveSpeed = hlsParameters.ArchiveSpeed,
                ChannelId = hlsParameters.ChannelId,
                User = hlsParameters.User,
                StreamType = hlsParameters.StreamType.ToChannelStreamTypeVideo(),
                ArchiveIsForward = hlsParameters.ArchiveIsForward
            };
        }
    }
}
