/// <summary>
/// Contract for grabbing frames from a supplied frame source.
/// </summary>
public interface IFrameGrabber
{
    void GrabFrames(IFrameSource source);
}
