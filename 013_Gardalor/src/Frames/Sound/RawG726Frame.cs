/*
 * Wraps one undecoded G726 sound frame with a caller-chosen bitrate and bit order. The format is
 * always 16 bits and one channel. Both constructors set the same fields; they differ only in
 * whether the sample rate is given or fixed at 8000.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG726Frame : RawSoundFrame
    {
        /// <summary>
        /// Holds the enum default until a constructor or the BitOrder setter assigns it.
        /// </summary>
        private GBitOrder _bitOrder;

        #region Constructors

        public RawG726Frame()
        { }
        
        public RawG726Frame(IReferencedBytes refBytes, int bitrate, GBitOrder bitorder, int samplesrate)
        {
            this.UndecodedRefData = refBytes;
            this.SamplesPerSecond = samplesrate;
            base.BitsPerSample = 16;
            base.Channels = 1;
            base.Bitrate = bitrate;
            this.BitOrder = bitorder;
        }

        /// <summary>
        /// Works like the four-argument constructor, except that the sample rate is always 8000.
        /// </summary>
        public RawG726Frame(IReferencedBytes refBytes, int bitrate, GBitOrder bitorder)
        {
            this.UndecodedRefData = refBytes;
            this.SamplesPerSecond = 8000;
            base.BitsPerSample = 16;
            base.Channels = 1;
            base.Bitrate = bitrate;
            this.BitOrder = bitorder;
        }

        #endregion
        
        #region Public Methods
        
        public GBitOrder BitOrder 
        {
            get { return _bitOrder; }
            set { _bitOrder = value; } 
        }

        /// <summary>
        /// Returns the constant 60, not the 80 used by the G711 frames. It takes no bitrate, so the
        /// value does not follow the bitrate stored in a frame.
        /// </summary>
        public static Int32 Granularity() { return 60; }

        #endregion
    }
}
