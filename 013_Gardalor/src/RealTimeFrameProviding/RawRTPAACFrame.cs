/*
 * Frame carrying four integer parameters, stored as given, plus a bitrate. Sample rate, bits per
 * sample and channels are not set and stay 0.
 */
namespace Gardalor.RealTimeFrameProviding;

public class RawRTPAACFrame : RawSoundFrame
{
    public int Config;
    public int IndexDeltaLength;
    public int IndexLength;
    public int SizeLength;

    public RawRTPAACFrame(byte[] data, int config, int indexDeltaLength, int indexLength, int sizeLength, int bitrate)
    {
        this.Data = data.AsReusableArray();
        Config = config;
        IndexDeltaLength = indexDeltaLength;
        IndexLength = indexLength;
        SizeLength = sizeLength;
        this.bitrate = bitrate;
    }
}
