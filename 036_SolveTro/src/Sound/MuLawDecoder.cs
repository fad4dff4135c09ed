/*
 * Expands G.711 mu-law audio bytes to 16-bit PCM through a lookup table that the static
 * constructor builds once with decode. The overloads then map one byte, an array to shorts, or an
 * array to little-endian byte pairs, each sample by a single table lookup.
 */
namespace SolveTro.Sound
{
    public static class MuLawDecoder
    {
        /// <summary>
        /// Indexed by the raw mu-law byte, so each public decode is an array lookup.
        /// </summary>
        static short[] muLawToPcmMap;
        static MuLawDecoder()
        {
            muLawToPcmMap = new short[256];
            for (byte i = 0; i < 255; i++)
            {
                muLawToPcmMap[i] = decode(i);
            }
        }

        /// <summary>
        /// Example for 0x00: complemented to 0xFF, sign set, exponent 7, mantissa 15 becomes 31,
        /// then 63, shifted left 9 gives 32256, minus 0x84 gives 32124, returned as -32124.
        /// </summary>
        static short decode(byte mulaw)
        {
            // Complement to obtain normal u-law value.
            mulaw = (byte)~mulaw;

            // Extract and bias the quantization bits. Then
            // shift up by the segment number and subtract out the bias.
            byte sign = (byte)(mulaw & 0x80);
            int exponent = (mulaw & 0x70) >> 4;
            int mantissa = mulaw & 0x0F;
            // The implied leading bit, with the half step added after the shift, places the value
            // mid-way in its quantization step.
            mantissa |= 0x10;
            mantissa <<= 1;
            mantissa++;
            mantissa <<= exponent + 2;
            mantissa -= 0x84;

            // The magnitude peaks at 32124, so the cast to short cannot overflow.
            return (short)(sign == 0 ? mantissa : -mantissa);
        }

        public static short MuLawDecode(byte mulaw)
        {
            return muLawToPcmMap[mulaw];
        }

        /// <summary>
        /// If two-byte data is required, use data type short for decoded parameter,
        /// or one-byte use byte
        /// </summary>
        public static short[] MuLawDecode(byte[] data)
        {
            int n = data.Length;
            short[] decoded = new short[n];
            for (int i = 0; i < n; i++)
            {
                decoded[i] = muLawToPcmMap[data[i]];
            }
            return decoded;
        }

        /// <summary>
        /// If two-byte data is required, use data type short for decoded parameter,
        /// or one-byte use byte
        /// </summary>
        public static void MuLawDecode(byte[] data, out short[] decoded)
        {
            int n = data.Length;
            decoded = new short[n];
            for (int i = 0; i < n; i++)
            {
                decoded[i] = muLawToPcmMap[data[i]];
            }
        }

        /// <summary>
        /// If two-byte data is required, use data type short for decoded parameter,
        /// or one-byte use byte
        /// </summary>
        public static void MuLawDecode(byte[] data, out byte[] decoded)
        {
            int n = data.Length;
            // Two bytes per sample, low byte first.
            decoded = new byte[2 * n];
            for (int i = 0; i < n; i++)
            {
                decoded[2 * i] = (byte)(muLawToPcmMap[data[i]] & 0xFF);
                // Shifting the short right keeps its sign, so -32124, which is 0x8284, is written
                // as 0x84 then 0x82.
                decoded[2 * i + 1] = (byte)(muLawToPcmMap[data[i]] >> 8);
            }
        }
    }
}
