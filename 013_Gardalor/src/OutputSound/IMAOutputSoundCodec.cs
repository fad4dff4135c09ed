/*
 * Sets up the IMA output codec by filling the base codec's sample rate, 8000 unless one is given,
 * and its desired compressed portion size.
 */
namespace Gardalor.OutputSound
{
    public class IMAOutputSoundCodec : OutputSoundCodec
    {
        public IMAOutputSoundCodec()
        {
            _samplesRate = 8000;
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, not to this one.
        /// </summary>
        public IMAOutputSoundCodec(int desiredCompressedPortionSize = 0)
        {
            _samplesRate = 8000;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }

        public IMAOutputSoundCodec(int samplesRate, int desiredCompressedPortionSize)
        {
            _samplesRate = samplesRate;
            _desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
