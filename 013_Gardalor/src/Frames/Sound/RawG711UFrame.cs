/*
 * Wraps one undecoded G711U sound frame. The constructor fixes the format at 8000 samples per
 * second, 16 bits, one channel and 64000 bits per second.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG711UFrame : RawSoundFrame
    {
        #region Constructors

        public RawG711UFrame() {}

        public RawG711UFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;

            SamplesPerSecond = 8000;
            BitsPerSample = 16;
            Channels = 1;

            Bitrate = 64000;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the constant 80 and reads no frame state, so it needs no instance.
        /// </summary>
        public static Int32 Granularity()
        {
            return 80;
        }

        #endregion
    }
}
