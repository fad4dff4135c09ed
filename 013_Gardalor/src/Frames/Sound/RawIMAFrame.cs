/*
 * Wraps undecoded IMA sound bytes with a caller-given sample rate, bits per sample, channel count
 * and bit order. Neither constructor sets Bitrate, so it stays 0.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawIMAFrame : RawSoundFrame
    {
        /// <summary>
        /// Backing field for BitOrder, which the parameterless constructor leaves at the enum
        /// default.
        /// </summary>
        GBitOrder _bitOrder;
        public RawIMAFrame()
        {

        }
        public RawIMAFrame(IReferencedBytes refBytes, int samplesrate, int bitspersample, int channels,GBitOrder bitorder)
        {
            this.UndecodedRefData = refBytes;
            this.SamplesPerSecond = samplesrate;
            this.BitsPerSample = bitspersample;
            this.Channels = channels;
            BitOrder = bitorder;
        }

        public GBitOrder BitOrder
        {
            get { return _bitOrder; }
            set { _bitOrder = value; }
        }
    }
}
