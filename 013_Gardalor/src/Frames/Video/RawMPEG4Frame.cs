/*
 * Abstract base for MPEG4 frames such as RawMPEG4IFrame and RawMPEG4PFrame, adding no members.
 */
using System;


namespace Gardalor.Frames.Video
{
    [Serializable]
    public abstract class RawMPEG4Frame : RawVideoFrame
    {
        #region Constructors
        protected RawMPEG4Frame()
        {
        }
        #endregion
    }
}
