using System;
using System.Text;

namespace SolveTro.Sound
{
    /// <summary>
    /// The WAVEFORMATEX header of an uncompressed (PCM) audio stream, as the media pipeline takes
    /// it in CodecPrivateData.
    /// </summary>
    public class WaveFormatEx
    {
        private const short FormatPcm = 1;

        public short FormatTag;
        public short Channels;
        public int SamplesPerSec;
        public int AvgBytesPerSec;
        public short BlockAlign;
        public short BitsPerSample;
        /// <summary>Number of extra bytes after the header, that is the length of Ext.</summary>
        public short Size;
        public byte[] Ext;

        /// <summary>
        /// Throws when the fields do not describe consistent PCM: 8 or 16 bits, one or two
        /// channels, BlockAlign = Channels * BitsPerSample / 8, AvgBytesPerSec = SamplesPerSec *
        /// BlockAlign, and Size matching Ext.
        /// </summary>
        public void ValidateWaveFormat()
        {
            if (FormatTag != FormatPcm)
                throw new ArgumentException("Only PCM is supported");
            if (Channels != 1 && Channels != 2)
                throw new ArgumentException("Only 1 or 2 channels are supported");
            if (BitsPerSample != 8 && BitsPerSample != 16)
                throw new ArgumentException("Only 8 or 16 bit samples are supported");
            if (SamplesPerSec <= 0)
                throw new ArgumentException("Sample rate must be positive");
            if (BlockAlign != Channels * BitsPerSample / 8)
                throw new ArgumentException("BlockAlign must be Channels * BitsPerSample / 8");
            if (AvgBytesPerSec != SamplesPerSec * BlockAlign)
                throw new ArgumentException("AvgBytesPerSec must be SamplesPerSec * BlockAlign");
            if (Size != (Ext == null ? 0 : Ext.Length))
                throw new ArgumentException("Size must be the length of Ext");
        }

        /// <summary>
        /// The header as hex digits, fields little-endian in WAVEFORMATEX order, then Ext. The
        /// 8 kHz 16-bit mono header gives "01000100401F0000803E000002001000" + "0000".
        /// </summary>
        public string ToHexString()
        {
            var sb = new StringBuilder();
            AppendLittleEndian(sb, FormatTag, 2);
            AppendLittleEndian(sb, Channels, 2);
            AppendLittleEndian(sb, SamplesPerSec, 4);
            AppendLittleEndian(sb, AvgBytesPerSec, 4);
            AppendLittleEndian(sb, BlockAlign, 2);
            AppendLittleEndian(sb, BitsPerSample, 2);
            AppendLittleEndian(sb, Size, 2);
            if (Ext != null)
            {
                foreach (var b in Ext)
                    sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Play time of a PCM buffer in 100-nanosecond units; 320 bytes at 16,000 bytes/s give
        /// 200,000 (20 ms).
        /// </summary>
        public long AudioDurationFromBufferSize(uint audioDataSize)
        {
            if (AvgBytesPerSec == 0)
                return 0;
            return (long)audioDataSize * TimeSpan.TicksPerSecond / AvgBytesPerSec;
        }

        private static void AppendLittleEndian(StringBuilder sb, int value, int bytes)
        {
            for (int i = 0; i < bytes; i++)
                sb.Append(((value >> (8 * i)) & 0xFF).ToString("X2"));
        }
    }
}
