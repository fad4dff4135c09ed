/*
 * HEVC P-frame that only wraps undecoded bytes and carries no SpecInitData, unlike RawHevcIFrame.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawHevcPFrame : RawHevcFrame
    {
        #region Constructors
        public RawHevcPFrame()
        {
        }

        public RawHevcPFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }
        #endregion
    }
}
