/*
 * G711U audio frame with a fixed format of 8000 Hz, 16 bits, mono and 64000 bit/s, at which the
 * 80-byte granularity spans 10 ms.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public class RawG711UFrame : RawSoundFrame
{
    public RawG711UFrame()
    {

    }

    public RawG711UFrame(byte[] data)
    {
        this.Data = data.AsReusableArray();
        samplesRate = 8000;
        bitsPerSample = 16;
        channels = 1;
        bitrate = 64000;
    }

    public static int Granularity()
    {
            return 80; //в байтах
    }
}
