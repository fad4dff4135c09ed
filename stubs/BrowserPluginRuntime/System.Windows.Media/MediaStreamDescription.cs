// Stand-in for the browser plug-in runtime's System.Windows.Media.MediaStreamDescription and
// MediaStreamSample, which WPF lacks: one stream of a MediaStreamSource and one sample of it.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media
{
    public class MediaStreamDescription
    {
        public MediaStreamDescription(MediaStreamType type, IDictionary<MediaStreamAttributeKeys, string> mediaStreamAttributes)
        {
            Type = type;
            MediaAttributes = mediaStreamAttributes;
        }

        public MediaStreamType Type { get; private set; }
        public IDictionary<MediaStreamAttributeKeys, string> MediaAttributes { get; private set; }
    }

    public class MediaStreamSample
    {
        /// <summary>The timestamp is in 100-nanosecond units.</summary>
        public MediaStreamSample(MediaStreamDescription mediaStreamDescription, Stream stream, long offset, long count,
                                 long timestamp, IDictionary<MediaSampleAttributeKeys, string> attributes)
        {
            MediaStreamDescription = mediaStreamDescription;
            Stream = stream;
            Offset = offset;
            Count = count;
            Timestamp = timestamp;
            Attributes = attributes;
        }

        public MediaStreamDescription MediaStreamDescription { get; private set; }
        public Stream Stream { get; private set; }
        public long Offset { get; private set; }
        public long Count { get; private set; }
        public long Timestamp { get; private set; }
        public IDictionary<MediaSampleAttributeKeys, string> Attributes { get; private set; }
    }
}
