/*
 * Motion JPEG video frame that holds the caller's byte array directly as Data.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawMJPEGFrame : RawVideoFrame
    {
        public RawMJPEGFrame()
        {
        }
        public RawMJPEGFrame(byte[] data)
        {
            Data = data.AsReusableArray();
        }
    }
}
