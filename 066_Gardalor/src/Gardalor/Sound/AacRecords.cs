using System.Runtime.InteropServices;

namespace Gardalor.Sound
{
    /// <summary>
    /// The format of an AAC stream as the IPP AAC library takes it (IppAacNative.decoder_init) and fills it from the
    /// stream's configuration (decoder_config_to_format).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AACFormat
    {
        /// <summary>The audio object type: 1 main, 2 LC, 3 SSR, 4 LTP (AACProfile).</summary>
        public int Profile;
        public int SamplesPerSecond;
        public int Channels;
    }

    /// <summary>The lengths (in bits) of the AU headers of an RTP AAC stream, from its SDP (RFC 3640).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AACSDPFields
    {
        public int SizeLength;
        public int IndexLength;
        public int IndexDeltaLength;
    }
}
