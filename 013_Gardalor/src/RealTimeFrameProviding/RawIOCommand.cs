/*
 * Abstract base for camera input/output commands that adds nothing to RawCameraCommand.
 */
namespace Gardalor.RealTimeFrameProviding
{
    public abstract class RawIOCommand:RawCameraCommand
    {
        protected RawIOCommand()
        {
        }
    }
}
