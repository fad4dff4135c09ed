using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG711AFrameEx : RawSoundFrame
    {
        #region Constructors

        public RawG711AFrameEx() {}

        /// <summary>
        /// Chains with mono.
        /// </summary>
        public RawG711AFrameEx(IReferencedBytes refBytes, int samplesRate) : this(refBytes, samplesRate, 1)
        { }

        /// <summary>
        /// The sample rate is variable, but the bitrate stays fixed at 64000.
        /// </summary>
        public RawG711AFrameEx(IReferencedBytes refBytes, int samplesRate, int channels)
        {
            UndecodedRefData = refBytes;
            SamplesPerSecond = samplesRate;
            BitsPerSample = 16;
            Channels = channels;
            Bitrate = 64000;
        }

        #endregion
        
        #region Public Methods
        /* корректно определяет гранулярность, хотя непосредственно не обращается к члену-данному класса */
        /* для версии со статическими методами должна быть реализована как статика, поэтому является аналогом статики
        в динамических версиях*/
        public static Int32 Granularity() { return 80; }

        #endregion
    }
}
