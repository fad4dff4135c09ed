namespace TalroRel.Utils
{
    using Gardalor;
    using Gardalor.IpDevices;

    public static class StreamTypesExtensions
    {
        public static ChannelStreamTypes ToChannelStreamTypeVideo(this StreamTypes streamTypes)
        {
            // Any value other than Alternative maps to the main stream.
            return streamTypes == StreamTypes.Alternative ? ChannelStreamTypes.AlternativeVideo : ChannelStreamTypes.MainVideo;
        }
    }
}
