/*
 * Serializable summary of what an ONVIF device supports: one video configuration per stream
 * format, audio and PTZ flags, and a channel count.
 */
using System;
using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class OnvifDeviceCapabilities
    {        
        public OnvifVideoConfiguration H264Configuration;        
        public OnvifVideoConfiguration Mpeg4Configuration;        
        public OnvifVideoConfiguration MjpegConfiguration;
        public bool AlternativeStreamInMultiChannelMode;        
        public bool SupportsAudio;        
        public bool SupportPtz;        
        public int ChannelsCount;

        /// <summary>
        /// H264 and MPEG4_Part2 get their own configurations. Any other format, not only MJPEG,
        /// falls back to MjpegConfiguration, which is null unless assigned.
        /// </summary>
        public OnvifVideoConfiguration GetVideoConfigurationByFormat(VideoStreamFormats format)
        {
            if (format == VideoStreamFormats.H264)
            {
                return H264Configuration;
            }
            else if (format == VideoStreamFormats.MPEG4_Part2)
            {
                return Mpeg4Configuration;
            }

            return MjpegConfiguration;
        }
    }
}
