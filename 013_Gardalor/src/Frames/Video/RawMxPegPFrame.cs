/*
 * MxPeg P-frame that only wraps undecoded bytes, with the same shape as RawMxPegIFrame.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawMxPegPFrame : RawMxPegFrame
    {
        #region Constructors
        public RawMxPegPFrame()
        {
        }

        public RawMxPegPFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }
        #endregion
    }
}
