/*
 * Splits a ChannelStreamTypes flag mask into the individual stream types it contains, so each can
 * be handled or named on its own, for example by StreamTypeToNameConverter.
 */
using System.Collections.Generic;
using Gardalor.IpDevices;

namespace Configurator.Diagnostic.LogVisualizer
{
    internal class StreamTypesToEnumerableStreamTypeConverter
    {
        public static IEnumerable<ChannelStreamTypes> Convert(ChannelStreamTypes streamTypesMask)
        {
            // Flags are tested in a fixed order, so the output order follows these checks and not
            // the bit values: a mask of Alarm | MainVideo yields MainVideo, then Alarm.
            var streamTypes = new List<ChannelStreamTypes>();
            if (streamTypesMask.HasFlag(ChannelStreamTypes.MainVideo))
            {
                streamTypes.Add(ChannelStreamTypes.MainVideo);
            }
            if (streamTypesMask.HasFlag(ChannelStreamTypes.MainSound))
            {
                streamTypes.Add(ChannelStreamTypes.MainSound);
            }
            if (streamTypesMask.HasFlag(ChannelStreamTypes.AlternativeVideo))
            {
                streamTypes.Add(ChannelStreamTypes.AlternativeVideo);
            }
            if (streamTypesMask.HasFlag(ChannelStreamTypes.AlternativeSound))
            {
                streamTypes.Add(ChannelStreamTypes.AlternativeSound);
            }
            if (streamTypesMask.HasFlag(ChannelStreamTypes.MotionDetector))
            {
                streamTypes.Add(ChannelStreamTypes.MotionDetector);
            }
            if (streamTypesMask.HasFlag(ChannelStreamTypes.Alarm))
            {
                streamTypes.Add(ChannelStreamTypes.Alarm);
            }
            if (streamTypesMask.HasFlag(ChannelStreamTypes.OutputSound))
            {
                streamTypes.Add(ChannelStreamTypes.OutputSound);
            }
            // A mask containing none of these flags yields an empty list, never null.
            return streamTypes;
        }
    }
}
