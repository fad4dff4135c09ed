using System;

namespace Gardalor.Config
{
    /// <summary>The server's own RTSP server: whether it runs, its port, and whether it hands on MJPEG streams too.</summary>
    [Serializable]
    public class RTSPServerSettings
    {
        public bool IsEnabled { get; set; }

        public int Port { get; set; }

        public bool IsMjpegEnabled { get; set; }
    }

    /// <summary>The server's ONVIF server: whether it runs, and the password of its "onvif" user as typed in.</summary>
    [Serializable]
    public class OnvifServerSettings
    {
        public OnvifServerSettings(bool isEnabled, string plainPassword)
        {
            IsEnabled = isEnabled;
            PlainPassword = plainPassword;
        }

        public bool IsEnabled { get; }

        public string PlainPassword { get; }
    }
}
