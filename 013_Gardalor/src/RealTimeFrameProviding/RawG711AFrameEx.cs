/*
 * Same G.711 A-law frame as RawG711AFrame, except that the caller supplies the sample rate. The 16
 * bits per sample, mono channel and 64000 bit/s bitrate stay fixed.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawG711AFrameEx : RawSoundFrame
    {
        public RawG711AFrameEx()
        {
        }

        public RawG711AFrameEx(byte[] data, int samplesRate)
            : base()
        {
            Data =  data.AsReusableArray();
            this.samplesRate = samplesRate;
            bitsPerSample = 16;
            channels = 1;
            bitrate = 64000;
        }

        public static int Granularity()
        {
            return 80;
        }
    }
}
