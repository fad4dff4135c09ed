/*
 * Describes uncompressed PCM output sound by filling in the base codec's sample rate, bits per
 * sample, channel count and desired compressed portion size.
 */
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.OutputSound
{
    public class PCMOutputSoundCodec:OutputSoundCodec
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
