/*
 * HEVC I-frame carrying undecoded bytes and a SpecInitData array. Apart from the parameterless
 * constructor, which leaves SpecInitData null, its only constructor takes both.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public class RawHevcIFrame : RawHevcFrame
    {
        #region Fields
        public byte[] SpecInitData;
        #endregion
        #region Constructors
        public RawHevcIFrame()
        {
        }

        public RawHevcIFrame(IReferencedBytes refBytes, byte[] specInitData)
        {
            UndecodedRefData = refBytes;
            SpecInitData = specInitData;
        }
        #endregion
    }
}
