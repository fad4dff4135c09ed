using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG711AFrame : RawSoundFrame
    {
        #region Constructors

        public RawG711AFrame() {}

        /// <summary>
        /// Fixed format: 8000 Hz, 16-bit mono after decoding, 64 kbit/s.
        /// </summary>
        public RawG711AFrame(IReferencedBytes refBytes)
        {
            UndecodedRefData = refBytes;
            SamplesPerSecond = 8000;
            BitsPerSample = 16;
            Channels = 1;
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
