/*
 * H264 I-frame holding undecoded bytes plus an optional SpecInitData byte array. The one-argument
 * constructor leaves SpecInitData null, so consumers must handle a frame without it.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawH264IFrame : RawH264Frame
    {
        #region Fields
        public byte[] SpecInitData;
        #endregion
        #region Constructors
        public RawH264IFrame()
        {
        }
        public RawH264IFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
        }

        public RawH264IFrame(IReferencedBytes refBytes, byte[] specInitData)
        {
            UndecodedRefData = refBytes;
            SpecInitData = specInitData;
        }
        #endregion
    }
}
