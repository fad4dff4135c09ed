/// <summary>
/// Frame grabber whose retry timer base is MinRetryMs (1000) instead of 15000.
/// </summary>
public class RealTimeFrameGrabber : FrameGrabberBase
{
    public RealTimeFrameGrabber()
    {
        ReconnectBaseMs = MinRetryMs;
    }
}
