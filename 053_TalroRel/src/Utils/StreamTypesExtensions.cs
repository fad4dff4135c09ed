namespace TalroRel.Utils
{
    using Gardalor;
    using Gardalor.IpDevices;

    public static class StreamTypesExtensions
    {
        public static ChannelStreamTypes ToChannelStreamTypeVideo(this StreamTypes streamTypes)
        {
            // Any value other than Low maps to the high stream.
            return streamTypes == StreamTypes.Low ? ChannelStreamTypes.Low : ChannelStreamTypes.Hight;
        }
    }
}
