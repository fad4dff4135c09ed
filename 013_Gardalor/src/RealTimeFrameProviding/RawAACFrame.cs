/*
 * AAC audio frame that records an AAC profile alongside the inherited format fields. The full
 * constructor sets every format field, while the empty one leaves them at 0 and the profile at its
 * default.
 */
using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public class RawAACFrame : RawSoundFrame
{
    private AACProfile profile;

    public RawAACFrame()
    {

    }

    public RawAACFrame(byte[] data, AACProfile profile, int samplesrate, int bitspersample, int channels, int bitrate)
    {
        this.profile = profile;
        this.Data = data.AsReusableArray();
        samplesRate = samplesrate;
        bitsPerSample = bitspersample;
        this.channels = channels;
        this.bitrate = bitrate;
    }

    public AACProfile Profile
    {
        get { return profile; }
        set { profile = value; }
    }
};
