/*
 * Extends an archive fragment with a media path and an RTSP port, which defaults to 554. Both
 * fields are NonSerialized, so deserialization leaves MediaPath null and RtspPort zero.
 */
using System;
using Gardalor.IpDevices.Storage.Archive;

namespace Basic.Device.Storage.Archive
{
    [Serializable]
    public class ArchiveFragmentWithMediaPathAndPort : ArchiveFragment
    {
        [NonSerialized] private readonly string _mediaPath;

        [NonSerialized] private readonly int _rtspPort;

        public ArchiveFragmentWithMediaPathAndPort(DateTime startTime, DateTime endTime, string mediaPath, int rtspPort = 554)
            : base(startTime, endTime)
        {
            _mediaPath = mediaPath;
            _rtspPort = rtspPort;
        }

        public string MediaPath => _mediaPath;

        public int RtspPort => _rtspPort;
    }
}
