/*
 * Output codec settings for IMA: the sample rate, portion size and bit order, with channels and
 * bits per sample left at 0.
 */
using System;
using Gardalor.Frames.Sound;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    [Serializable]
    public class IMAOutputSoundCodec : OutputSoundCodec
    {
        private readonly GBitOrder _bitOrder;

        /// <summary>
        /// A no-argument call binds here and leaves the bit order at its enum default. The
        /// optional-parameter overload passes LittleEndian explicitly instead.
        /// </summary>
        public IMAOutputSoundCodec()
        {
            _samplesRate = 8000;
        }
        public GBitOrder BitOrder
        {
            get
            {
                return _bitOrder;
            }
        }
        public IMAOutputSoundCodec(int desiredCompressedPortionSize = 0, GBitOrder bitOrder = GBitOrder.LittleEndian)
        {
            _samplesRate = 8000;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
            _bitOrder = bitOrder;
        }

        /// <summary>
        /// The argument order differs from the optional-parameter constructor: the rate and bit
        /// order come before the portion size.
        /// </summary>
        public IMAOutputSoundCodec(int samplesRate, GBitOrder bitOrder, int desiredCompressedPortionSize)
        {
            _samplesRate = samplesRate;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
            _bitOrder = bitOrder;
        }
    }
}
