/*
 * G7221 frame with a caller-chosen sample rate and bitrate, 16 bits and mono. Granularity divides
 * the bitrate by 400 with truncation, so 24000 bit/s gives 60 bytes.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public class RawG7221Frame : RawSoundFrame
{
    public RawG7221Frame()
    {

    }

    public RawG7221Frame(byte[] data, int samplesrate, int bitrate)
    {
        this.Data = data.AsReusableArray();
        samplesRate = samplesrate;
        bitsPerSample = 16;
        channels = 1;
        this.bitrate = bitrate;
    }

    public static int Granularity(int bitrate)
    {
        return bitrate / 50 / 8;// for 50 packets per second and bits to bytes conversion
    }
}
