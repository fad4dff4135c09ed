/*
 * Abstract base for HEVC frames such as RawHevcIFrame and RawHevcPFrame, adding no members.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public abstract class RawHevcFrame : RawVideoFrame
    {
        #region Constructors
        protected RawHevcFrame()
        {
        }
        #endregion
    }
}
