/*
 * MJPEG frame variant whose two constructors both set IsNMjpegFrame to true. The property stays
 * settable, so a caller can still clear it afterwards.
 */
using System;

namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawNMJPEGFrame : RawMJPEGFrame
    {
        #region Constructors
        public RawNMJPEGFrame()
        {
            IsNMjpegFrame = true;
        }

        public RawNMJPEGFrame(IReferencedBytes undecodedRefData)
        {
            IsNMjpegFrame = true;
            UndecodedRefData = undecodedRefData;
        }
        #endregion
    }
}
