/*
 * Serializable set of ONVIF stream parameters: the video encoder token plus resolution, GOV range
 * and frame-rate range values. Each property just reads or writes its backing field, with no
 * validation or defaults, so unset values keep their type defaults.
 */
using Gardalor.Util;
using System;
using Gardalor.Config;
using Gardalor.Frames;
using Gardalor.IpDevices.IO;


namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class OnvifSubParameters
    {
        string _videoEncoderToken;
        public string VideoEncoderToken { get { return _videoEncoderToken; } set { _videoEncoderToken = value; } }

        OnvifVideoSourceResolution _resolution;
        public OnvifVideoSourceResolution Resolution { get { return _resolution; } set { _resolution = value; } }

        IntRange _govRange;
        public IntRange GovRange { get { return _govRange; } set { _govRange = value; } }

        IntRange _frameRateRange;
        public IntRange FrameRateRange { get { return _frameRateRange; } set { _frameRateRange = value; } }
    }
}
