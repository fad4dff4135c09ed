/*
 * MPEG4 P-frame that only wraps undecoded bytes and carries no SpecInitData, unlike
 * RawMPEG4IFrame.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawMPEG4PFrame : RawMPEG4Frame
    {        
        #region Constructors
        public RawMPEG4PFrame()
        {
        }

        public RawMPEG4PFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }
        #endregion
    }
}
