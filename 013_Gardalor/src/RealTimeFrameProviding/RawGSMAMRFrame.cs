/*
 * GSMAMR frame with fixed 8000 Hz, 16 bits and mono. The bitrate is set to 0 rather than a rate,
 * and the granularity is 33 bytes.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public class RawGSMAMRFrame : RawSoundFrame
{
    public RawGSMAMRFrame()
    {

    }

    public RawGSMAMRFrame(byte[] data)
    {
        this.Data = data.AsReusableArray();
        samplesRate = 8000;
        bitsPerSample = 16;
        channels = 1;
        bitrate = 0;
    }

    public static int Granularity()
    {
            return 33; //в байтах
    }

}
