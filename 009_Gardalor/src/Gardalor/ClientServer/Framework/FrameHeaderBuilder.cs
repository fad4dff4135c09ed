using System;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Framing of the typed-request answers: each object is sent as a 4-byte little-endian length followed by
    /// that many bytes of the serialized object. Also the field names of the XML query answers.
    /// </summary>
    public static class FrameHeaderBuilder
    {
        public const int HeaderSize = 4;

        /// <summary>Stream mask bit of frames that must be sent before the others.</summary>
        public const int HighPriorityStreamMask = 0x40000000;

        public const string updateServerHost = "update_server_host";
        public const string serviceGardalorPath = "service_path";
        public const string defaultParamSetLabel = "default_param_set_label";

        public static byte[] GetBytes(int count)
        {
            return BitConverter.GetBytes(count);
        }

        public static int ReadLength(byte[] header, int offset)
        {
            return BitConverter.ToInt32(header, offset);
        }
    }

    /// <summary>Sent before an answer that is split in chunks: how many chunks of raw bytes follow.</summary>
    [Serializable]
    public class LargePayloadWrapper
    {
        public LargePayloadWrapper(int chunksCount)
        {
            ChunksCount = chunksCount;
        }

        public int ChunksCount { get; private set; }
    }
}
