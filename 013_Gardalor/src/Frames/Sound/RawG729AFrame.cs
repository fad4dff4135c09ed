/*
 * Wraps undecoded G729A sound bytes with fixed mono, 8000 samples per second, 16 bits per sample
 * and 8000 bit/s. The parameterless constructor leaves these at zero, and Granularity returns a
 * constant 10.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG729AFrame : RawSoundFrame
    {
        public RawG729AFrame()
        {

        }
        public RawG729AFrame(IReferencedBytes refBytes)
        {
            this.UndecodedRefData = refBytes;
            this.SamplesPerSecond = 8000;
            this.BitsPerSample = 16;
            this.Channels = 1;
            this.Bitrate = 8000;
        }
        public static int Granularity()
        {
            return 10;
        }
    }
}
