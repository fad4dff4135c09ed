/*
 * Subtype of RawMJPEGFrame that is built the same way and holds the caller's array as Data.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawNMJPEGFrame : RawMJPEGFrame
    {
        public RawNMJPEGFrame()
        {
        }
        public RawNMJPEGFrame(byte[] data)
        {
            Data = data.AsReusableArray();
        }
    }
}
