/*
 * H.264 P-frame that keeps the caller's byte array as its Data without copying it.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawH264_P_Frame : RawH264Frame
    {
        public RawH264_P_Frame()
        {
        }

        public RawH264_P_Frame(byte[] data)
        {
            this.Data = data.AsReusableArray();
        }
    }
}
