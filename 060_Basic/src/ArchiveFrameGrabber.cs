/*
 * Replaces the base grab attempt. An EndOfArchiveException makes OnEndOfArchive call SendFinAck
 * and set isFinalized, which ends the GrabFrames loop. Other exceptions propagate, and
 * ReleaseSource runs either way.
 */
using Basic.Exceptions;

public class ArchiveFrameGrabber : FrameGrabberBase
{
    public override void TryGrabFrame(out bool isFinalized)
    {
        isFinalized = false;
        try
        {
            ConnectAndStream();
        }
        catch (EndOfArchiveException)
        {
            OnEndOfArchive(out isFinalized);
        }
        finally
        {
            ReleaseSource();
        }
    }

    protected virtual void OnEndOfArchive(out bool isFinalized)
    {
        FrameSource.SendFinAck();
        isFinalized = true;
    }
}
