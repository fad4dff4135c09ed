/*
 * Wraps undecoded GSM AMR bytes as a mono frame at 8000 samples per second and 16 bits per sample,
 * with Bitrate left at 0.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawGSMAMRFrame : RawSoundFrame
    {
        public RawGSMAMRFrame()
        {

        }
        public RawGSMAMRFrame(IReferencedBytes refBytes)
        {
            this.UndecodedRefData = refBytes;
            this.SamplesPerSecond = 8000;
            this.BitsPerSample = 16;
            this.Channels = 1;
            this.Bitrate = 0;
        }
    }
}
