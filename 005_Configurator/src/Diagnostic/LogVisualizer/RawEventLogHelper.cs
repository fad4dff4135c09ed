using System.Linq;
using Configurator.Diagnostic.LogVisualizer;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Configurator
{
    /// <summary>A line of a camera's connection log for a device event.</summary>
    internal static class RawEventLogHelper
    {
        /// <summary>The event's local time, its kind and streams, and its comment; null for an event that is not about the device's streams.</summary>
        public static string ConstructLogRecord(RawEvent rawEvent)
        {
            var streamEvent = rawEvent as DeviceStreamRawEvent;
            if (streamEvent == null)
                return null;
            var record = rawEvent.EventTime.ToLocalTime().ToString("HH:mm:ss.fff") + " " + rawEvent.GetType().Name
                + " (" + string.Join(", ", StreamTypesToEnumerableStreamTypeConverter.Convert(streamEvent.StreamTypesMask).Select(StreamTypeToNameConverter.Convert)) + ")";
            if (!string.IsNullOrEmpty(rawEvent.Comment))
                record += ": " + rawEvent.Comment;
            return record;
        }
    }
}
