/*
 * MxPeg I-frame wrapping undecoded bytes; unlike the H264, HEVC and MPEG4 I-frames, it has no
 * SpecInitData.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawMxPegIFrame : RawMxPegFrame
    {
        #region Constructors
        public RawMxPegIFrame()
        {
        }

        public RawMxPegIFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }
        #endregion
    }
}
