/*
 * Abstract base for H264 frames such as RawH264IFrame and RawH264PFrame, adding no members.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public abstract class RawH264Frame : RawVideoFrame
    {
        #region Constructors
        protected RawH264Frame()
        {
        }
        #endregion
    }
}
