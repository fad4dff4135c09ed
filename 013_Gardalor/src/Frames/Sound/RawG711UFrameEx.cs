/*
 * Wraps one undecoded G711U sound frame whose sample rate and channel count the caller chooses.
 * Bits per sample stay fixed at 16 and the bitrate at 64000.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG711UFrameEx : RawSoundFrame
    {
        #region Constructors

        public RawG711UFrameEx()
        { }

        /// <summary>
        /// Chains to the three-argument constructor with one channel.
        /// </summary>
        public RawG711UFrameEx(IReferencedBytes refBytes, int samplesRate) : this(refBytes, samplesRate, 1)
        { }

        public RawG711UFrameEx(IReferencedBytes refBytes, int samplesRate, int channels)
        {
            UndecodedRefData = refBytes;

            SamplesPerSecond = samplesRate;
            BitsPerSample = 16;
            Channels = channels;

            Bitrate = 64000;
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Returns the same constant 80 whatever the sample rate or channel count.
        /// </summary>
        public static Int32 Granularity()
        {
            return 80;
        }

        #endregion
    }
}
