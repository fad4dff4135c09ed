/*
 * Output codec settings for G726: a bitrate and a bit order. Every constructor ends in the
 * four-argument one. The shorter overloads supply a sample rate of 8000 and, where needed, a
 * portion size of 0.
 */
using System;

using Gardalor.Frames.Sound;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    [Serializable]
    public class G726OutputSoundCodec : OutputSoundCodec
    {
        private readonly int _bitrate;
        private readonly GBitOrder _bitOrder;

        public int Bitrate
        {
            get
            {
                return _bitrate;
            }
        }

        public GBitOrder BitOrder
        {
            get
            {
                return _bitOrder;
            }
        }

        /// <summary>
        /// With exactly two arguments this overload is chosen and passes a portion size of 0 to the
        /// three-argument overload.
        /// </summary>
        public G726OutputSoundCodec(int bitrate, GBitOrder bitOrder) : this(bitrate, bitOrder, 0)
        {
        }

        /// <summary>
        /// A three-argument call binds here, so its third value is the portion size and the rate
        /// stays 8000. For example, (32000, order, 16000) sets a portion size of 16000, not a rate.
        /// Pass four arguments to choose the rate.
        /// </summary>
        public G726OutputSoundCodec(int bitrate, GBitOrder bitOrder, int desiredCompressedPortionSize = 0) : this(bitrate, bitOrder, 8000, desiredCompressedPortionSize)
        {

        }

        /// <summary>
        /// All the other constructors end here. Bits per sample and channels stay 0.
        /// </summary>
        public G726OutputSoundCodec(int bitrate, GBitOrder bitOrder, int samplesRate, int desiredCompressedPortionSize = 0)
        {
            _bitrate = bitrate;
            _bitOrder = bitOrder;
            _samplesRate = samplesRate;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
