/*
 * G.729A sound frame with fixed parameters: 8000 Hz, 16 bits per sample, mono and an 8000 bit/s
 * bitrate. Granularity returns 10.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawG729AFrame:RawSoundFrame
    {
        public RawG729AFrame()
        {
        }

        public RawG729AFrame(byte[] data):base()
        {
            Data = data.AsReusableArray();
            samplesRate = 8000;
            bitsPerSample = 16;
            channels = 1;
            bitrate = 8000;
        }

        public static int Granularity()
        {
            return 10;
        }
    }
}
