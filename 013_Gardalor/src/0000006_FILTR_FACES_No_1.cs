/*
 * Holds two small data shapes. The first is a registration record that pairs a device type GUID
 * with a stream format, a connection type and capabilities. The second is the output sound codec
 * hierarchy: each codec subclass fills the protected fields in its constructor, and callers read
 * them through get-only properties.
 */
namespace Gardalor
{
    public class RTFR_RegInfo
    {
        public Guid DeviceTypeGuid;
        public Config.VideoStreamFormats StreamFormat;
        public RealTimeFrameProviding.NetworkConnectionTypes ConnectionType;
        public RealTimeFrameProviding.RTFR_Capabilities Capabilities;
    }
}

namespace Gardalor.OutputSound
{
    /// <summary>
    /// Any field that a subclass constructor does not set stays 0.
    /// </summary>
    public abstract class OutputSoundCodec
    {
        protected int _samplesRate;
        protected int _bitsPerSample;
        protected int _channels;
        protected int _desiredCompressedPortionSize;

        public int SamplesRate { get { return _samplesRate; } }
        public int BitsPerSample { get { return _bitsPerSample; } }
        public int Channels { get { return _channels; } }
        public int DesiredCompressedPortionSize { get { return _desiredCompressedPortionSize; } }
    }

    public class G711AOutputSoundCodec : OutputSoundCodec
    {
        public G711AOutputSoundCodec()
        {
            _samplesRate = 8000;
        }

        /// <summary>
        /// Bits per sample and channels are not set here, so they read back as 0.
        /// </summary>
        public G711AOutputSoundCodec(int samplesRate, int desiredCompressedPortionSize = 0)
        {
            this._samplesRate = samplesRate;
            this._desiredCompressedPortionSize = desiredCompressedPortionSize;
        }
    }
}
