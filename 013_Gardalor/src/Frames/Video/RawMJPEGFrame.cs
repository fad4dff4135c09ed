/*
 * MJPEG video frame wrapping undecoded bytes, with an IsNMjpegFrame flag that stays false here.
 * RawNMJPEGFrame sets the flag to true, so code holding a RawMJPEGFrame can tell the two apart
 * without a type check.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawMJPEGFrame : RawVideoFrame
    {
        #region Fields

        bool _isNMjpegFrame;

        #endregion

        #region Properties
        public bool IsNMjpegFrame
        {
            get
            {
                return _isNMjpegFrame;
            }
            set
            {
                _isNMjpegFrame = value;
            }
        }
        #endregion

        #region Constructors
        public RawMJPEGFrame()
        {
        }

        public RawMJPEGFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }
        #endregion
    }
}
