/*
 * G726 frame that also records a bit order. One constructor fixes 8000 Hz while the other takes
 * the rate, and both set 16 bits and mono. The empty constructor leaves all format values at 0 and
 * the bit order at its default.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public class RawG726Frame : RawSoundFrame
{
    private GBitOrder bitOrder;
    public RawG726Frame()
    {

    }

    public RawG726Frame(byte[] data, int bitrate, GBitOrder bitorder)
    {
        this.Data = data.AsReusableArray();
        samplesRate = 8000;
        bitsPerSample = 16;
        channels = 1;
        this.bitrate = bitrate;
        this.bitOrder = bitorder;
    }

    public RawG726Frame(byte[] data, int bitrate, GBitOrder bitorder, int samplesrate)
    {
        this.Data = data.AsReusableArray();
        samplesRate = samplesrate;
        bitsPerSample = 16;
        channels = 1;
        this.bitrate = bitrate;
        this.bitOrder = bitorder;
    }

    public GBitOrder BitOrder { get { return bitOrder; } set { bitOrder = value; } }
    public static int Granularity()
    {
	        return 800; //in bytes
        }
}
