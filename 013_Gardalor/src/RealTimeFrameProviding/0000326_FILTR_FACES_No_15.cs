/*
 * H264 frame types. RawH264Frame wraps a payload, and RawH264_I_Frame adds a separate SpecInitData
 * array that no constructor here sets.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public abstract class RawH264Frame : RawVideoFrame
{
    public RawH264Frame()
    {
    }

    public RawH264Frame(byte[] data)
    {
        this.Data = data.AsReusableArray();
    }
}

[Serializable]
public class RawH264_I_Frame : RawH264Frame
{
    public byte[] SpecInitData;

    public RawH264_I_Frame()
    {
    }

    public RawH264_I_Frame(byte[] data)
    {
        this.Data = data.AsReusableArray();
    }
}
