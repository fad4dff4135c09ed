/*
 * Describes G.726 output sound settings on top of the base OutputSoundCodec. The bitrate and bit
 * order are fixed at construction and exposed read-only. The base sample rate and desired
 * compressed portion size are filled in as well.
 */
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.OutputSound
{
    public class G726OutputSoundCodec : OutputSoundCodec
    {
        private readonly int _bitrate;
        /// <summary>
        /// Битрейт, бит на секунду.
        /// </summary>
        public int Bitrate { get { return _bitrate; } }

        private readonly GBitOrder _bitOrder;

        public GBitOrder BitOrder { get { return _bitOrder; } }

        /// <summary>
        /// This overload fixes the sample rate at 8000 and leaves the desired portion size at its
        /// inherited value.
        /// </summary>
        public G726OutputSoundCodec(int bitrate, GBitOrder bitOrder)
        {
            _bitrate = bitrate;
            _bitOrder = bitOrder;

            _samplesRate = 8000;
        }

        public G726OutputSoundCodec(int bitrate, GBitOrder bitOrder, int samplesRate, int desiredCompressedPortionSize = 0)
        {
            _bitrate = bitrate;
            _bitOrder = bitOrder;
            _samplesRate = samplesRate;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
