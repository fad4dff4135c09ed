/*
 * Empty abstract bases. RawMPEG4_Frame can only be constructed through subclasses.
 */
namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public abstract class RawVideoFrame : RawFrame
{
}

[Serializable]
public abstract class RawMPEG4_Frame : RawVideoFrame
{
    protected RawMPEG4_Frame()
    {
    }
}
