/*
 * G.711 A-law sound frame with fixed parameters: 8000 Hz, 16 bits per sample, mono and 64000
 * bit/s. Data keeps the caller's own array, and Granularity returns 80.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawG711AFrame : RawSoundFrame
    {
        public RawG711AFrame()
        {
        }

        public RawG711AFrame(byte[] data)
            : base()
        {
            Data =  data.AsReusableArray();
            samplesRate = 8000;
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
