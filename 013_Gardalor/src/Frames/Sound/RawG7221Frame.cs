using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawG7221Frame : RawSoundFrame
    {
        #region Constructors

        public RawG7221Frame()
        { }

        public RawG7221Frame(IReferencedBytes refBytes, int samplesrate, int bitrate)
        {
            // Rejects zero or negative bitrates before any field is set.
            if (bitrate <= 0)
                throw new ArgumentException("Must be greater than zero", "bitrate");

            UndecodedRefData = refBytes;

            SamplesPerSecond = samplesrate;
            BitsPerSample = 16;
            Channels = 1;

            Bitrate = bitrate;
        }

        #endregion
        
        #region Public Methods
        
        /* корректно определяет гранулярность, хотя непосредственно не обращается к члену-данному класса */
        /* для версии со статическими методами должна быть реализована как статика, поэтому является аналогом статики
        в динамических версиях*/
        public static Int32 Granularity(Int32 bitrate)
		{
            // Bytes per 1/50 s: bitrate / 50 / 8. Example: 24000 gives 60. Integer division drops
            // any remainder.
            return bitrate / 50 / 8;
		}

        #endregion
    }
}
