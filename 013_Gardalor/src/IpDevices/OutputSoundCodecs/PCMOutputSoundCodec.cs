/*
 * Output codec settings for PCM. It sets all four base fields, including bits per sample, and the
 * portion size defaults to 0.
 */
using System;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    [Serializable]
    public class PCMOutputSoundCodec : OutputSoundCodec
    {
        public PCMOutputSoundCodec(int samplesRate, int bitsPerSample, int channels, int desiredCompressedPortionSize = 0)
        {
            _samplesRate = samplesRate;
            _bitsPerSample = bitsPerSample;
            _channels = channels;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
