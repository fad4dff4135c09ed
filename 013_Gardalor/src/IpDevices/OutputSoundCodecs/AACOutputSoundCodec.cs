/*
 * Output codec settings for AAC: a bitrate plus the sample rate, channels and portion size kept in
 * the base fields. Bits per sample is never set, so it reads 0.
 */
using System;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    [Serializable]
    public class AACOutputSoundCodec : OutputSoundCodec
    {
        private readonly int _bitrate;

        public int Bitrate
        {
            get
            {
                return  _bitrate;
            }
        }

        /// <summary>
        /// When the portion size is omitted it is 0, which is also the base field's default.
        /// </summary>
        public AACOutputSoundCodec(int bitrate, int samplesRate, int channels, int desiredCompressedPortionSize = 0)
        {
            _bitrate = bitrate;
            _samplesRate = samplesRate;
            _channels = channels;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
