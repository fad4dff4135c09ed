namespace Gardalor.ClientServer.Rtsp.MediaSources
{
    /// <summary>
    /// Values are numbered from 0 in declaration order, so H264I is the default.
    /// </summary>
    internal enum RtpFrameTypes
    {
        H264I, // I-frame access point payload type for H.264
        H264P, // H.264 Normal P-frame payload type
        Mjpeg,   // JPEG payload type (RFC-2435)
        G711U,   // G.711 PCMU
    }
}
