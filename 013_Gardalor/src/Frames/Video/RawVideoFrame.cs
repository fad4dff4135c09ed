/*
 * Abstract base for the video frame types, deriving from RawFrame and adding no members.
 */
using System;

namespace Gardalor.Frames.Video
{
    [Serializable]
    public abstract class RawVideoFrame : RawFrame
    {
        #region Constructors
        protected RawVideoFrame()
        {
        }
        #endregion
    }
}
