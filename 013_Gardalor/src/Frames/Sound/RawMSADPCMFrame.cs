/*
 * Wraps one undecoded MSADPCM sound frame with its sample rate, bits per sample and channel count.
 * No constructor sets a bitrate.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawMSADPCMFrame : RawSoundFrame
    {
        #region Constructors

        public RawMSADPCMFrame() { }

        /// <summary>
        /// Chains to the full constructor with 8000 samples per second, 16 bits and one channel.
        /// </summary>
        public RawMSADPCMFrame(IReferencedBytes refBytes)
            :this(refBytes, 8000, 16, 1)
        {
        }

        public RawMSADPCMFrame(IReferencedBytes refBytes, int samplesrate, int bitsPerSample, int channels)
        {
            this.UndecodedRefData = refBytes;
            this.SamplesPerSecond = samplesrate;
            this.BitsPerSample = bitsPerSample;
            this.Channels = channels;
        }

        #endregion        
    }
}
