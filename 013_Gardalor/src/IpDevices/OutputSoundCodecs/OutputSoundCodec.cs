/*
 * An abstract base for output sound codec settings. Subclasses write the protected fields in their
 * constructors. Outside code reads them only through the get-only properties, so a field a
 * subclass never sets reads 0.
 */
using System;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    [Serializable]
    public abstract class OutputSoundCodec
    {
        protected int _samplesRate;
        protected int _bitsPerSample;
        protected int _channels;
        /// <summary>
        /// Holds 0 unless a subclass constructor receives a size.
        /// </summary>
        protected int _desiredCompressedPortionSize;

        public int SamplesRate
        {
            get
            {
                return _samplesRate;
            }
        }

        public int BitsPerSample
        {
            get
            {
                return _bitsPerSample;
            }
        }

        public int Channels
        {
            get
            {
                return _channels;
            }
        }

        public int DesiredCompressedPortionSize
        {
            get
            {
                return _desiredCompressedPortionSize;
            }
        }
    }
}
