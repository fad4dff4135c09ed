/*
 * Output codec settings for G711A. The sample rate is 8000 unless it is given, the portion size is
 * optional, and channels and bits per sample stay 0.
 */
using System;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    [Serializable]
    public class G711AOutputSoundCodec : OutputSoundCodec
    {
        public G711AOutputSoundCodec()
        {
            _samplesRate = 8000;
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor instead, which has the
        /// same effect: 8000 and portion size 0.
        /// </summary>
        public G711AOutputSoundCodec(int desiredCompressedPortionSize = 0)
        {
            _samplesRate = 8000;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }

        public G711AOutputSoundCodec(int samplesRate, int desiredCompressedPortionSize)
        {
            _samplesRate = samplesRate;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
