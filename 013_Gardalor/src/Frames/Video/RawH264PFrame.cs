/*
 * H264 P-frame that only wraps undecoded bytes and carries no SpecInitData, unlike RawH264IFrame.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawH264PFrame : RawH264Frame
    {
        #region Constructors
        public RawH264PFrame()
        {
        }

        public RawH264PFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }
        #endregion
    }
}
