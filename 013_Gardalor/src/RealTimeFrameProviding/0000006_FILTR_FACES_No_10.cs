/*
 * Defines the frame base types. RawFrame carries an id, a timestamp, dependency ids and a payload.
 * RawSoundFrame adds audio format fields, which concrete frames such as RawPCMFrame fill in their
 * constructors.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public abstract class RawFrame
{
    public FrameId Id;
    public DateTime TimeStamp;
    public FrameId[] Dependencies;
    /// <summary>
    /// The payload is skipped by serialization, so a deserialized frame has Data null.
    /// </summary>
    [NonSerialized]
    public byte[] Data;

    /// <summary>
    /// Set this[] of Dependencies array by frame object that depends on
    /// </summary>
    public void SetDependencies(RawFrame[] frames)
    {
        // For a null or empty input, the existing Dependencies array is left unchanged. Otherwise
        // it is replaced, and a null entry leaves that slot at its default FrameId value.
        if (frames != null && frames.Length > 0)
        {
            Dependencies = new FrameId[frames.Length];
            for (int i = 0; i < Dependencies.Length; i++)
            {
                if (frames[i] != null)
                    Dependencies[i] = frames[i].Id;
            }
        }
    }
}

[Serializable]
public abstract class RawSoundFrame : RawFrame
{
    protected int samplesRate;
    protected int bitsPerSample;
    protected int channels;
    protected int bitrate;

    public int BitsPerSample { get { return bitsPerSample; } set { bitsPerSample = value; } }
    public int SamplesPerSecond { get { return samplesRate; } set { samplesRate = value; } }
    public int Channels { get { return channels; } set { channels = value; } }
    public int Bitrate { get { return bitrate; } set { bitrate = value; } }
}

[Serializable]
public class RawPCMFrame : RawSoundFrame
{
    public RawPCMFrame()
    {

    }

    /// <summary>
    /// Bitrate is not set here and stays 0.
    /// </summary>
    public RawPCMFrame(byte[] data, int samplesrate, int bitspersample, int channels)
    {
        this.Data = data.AsReusableArray();
        samplesRate = samplesrate;
        bitsPerSample = bitspersample;
        this.channels = channels;
    }
}
