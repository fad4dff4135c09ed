/*
 * MPEG4 I-frame holding undecoded bytes plus an optional SpecInitData byte array. The one-argument
 * constructor leaves SpecInitData null, so consumers must handle a frame without it.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawMPEG4IFrame : RawMPEG4Frame
    {
        #region Fields
        public byte[] SpecInitData;
        #endregion
        #region Constructors
        public RawMPEG4IFrame()
        {
        }

        public RawMPEG4IFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }

        public RawMPEG4IFrame(IReferencedBytes refBytes, byte[] specInitData)
        {
            UndecodedRefData = refBytes;
            SpecInitData = specInitData;
        }
        #endregion
    }
}
