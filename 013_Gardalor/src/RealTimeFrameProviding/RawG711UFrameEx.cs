/*
 * Same as RawG711UFrame except that the sample rate is passed in; the bitrate stays 64000 bit/s
 * whatever rate is given.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public class RawG711UFrameEx : RawSoundFrame
{
    public RawG711UFrameEx()
    {

    }

    public RawG711UFrameEx(byte[] data, int samplesRate)
    {
        this.Data = data.AsReusableArray();
        this.samplesRate = samplesRate;
        bitsPerSample = 16;
        channels = 1;
        bitrate = 64000;
    }

    public static int Granularity()
    {
            return 80; //в байтах
    }
}
