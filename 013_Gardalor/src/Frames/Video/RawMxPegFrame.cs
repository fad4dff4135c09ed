/*
 * Abstract base for MxPeg frames such as RawMxPegIFrame and RawMxPegPFrame, adding no members.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public abstract class RawMxPegFrame : RawVideoFrame
    {
        #region Constructors
        protected RawMxPegFrame()
        {
        }
        #endregion
    }
}
