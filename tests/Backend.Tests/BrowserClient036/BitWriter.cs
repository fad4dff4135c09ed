using System.Collections.Generic;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>Writes the bits of an H.264 parameter set, most significant first.</summary>
    internal class BitWriter
    {
        private readonly List<bool> _bits = new List<bool>();

        public BitWriter U(int bits, long value)
        {
            for (var i = bits - 1; i >= 0; i--)
                _bits.Add(((value >> i) & 1) == 1);
            return this;
        }

        /// <summary>Exp-Golomb code of an unsigned value.</summary>
        public BitWriter Ue(int value)
        {
            var coded = (long)value + 1;
            var length = 0;
            while ((coded >> length) > 1)
                length++;
            U(length, 0);
            return U(length + 1, coded);
        }

        public BitWriter Se(int value)
        {
            return Ue(value > 0 ? 2 * value - 1 : -2 * value);
        }

        /// <summary>The NAL unit after a 4-byte start code, with the stop bit and padding.</summary>
        public byte[] ToNal()
        {
            U(1, 1);
            while (_bits.Count % 8 != 0)
                _bits.Add(false);
            var bytes = new List<byte> { 0, 0, 0, 1 };
            for (var i = 0; i < _bits.Count; i += 8)
            {
                byte b = 0;
                for (var j = 0; j < 8; j++)
                    b = (byte)((b << 1) | (_bits[i + j] ? 1 : 0));
                bytes.Add(b);
            }
            // Room for readers that look a little past the last field.
            bytes.AddRange(new byte[8]);
            return bytes.ToArray();
        }

        /// <summary>
        /// NAL header of an SPS, then profile, six constraint flags, two reserved bits, level and
        /// the parameter set id.
        /// </summary>
        public static BitWriter Sps(int profile, int level = 40)
        {
            return new BitWriter().U(1, 0).U(2, 3).U(5, 7).U(8, profile).U(8, 0).U(8, level).Ue(0);
        }

        /// <summary>Everything from log2_max_frame_num_minus4 up to the VUI flag, for POC type 2.</summary>
        public BitWriter Picture(int widthMbs, int heightMapUnits, bool frameMbsOnly = true, int cropBottom = -1)
        {
            Ue(0).Ue(2).Ue(1).U(1, 0).Ue(widthMbs - 1).Ue(heightMapUnits - 1).U(1, frameMbsOnly ? 1 : 0);
            if (!frameMbsOnly)
                U(1, 0);
            U(1, 1);
            if (cropBottom < 0)
                return U(1, 0);
            return U(1, 1).Ue(0).Ue(0).Ue(0).Ue(cropBottom);
        }
    }
}
