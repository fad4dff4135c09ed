/*
 * Reads a byte array as a stream of bits, most significant bit first, with one bit cursor that
 * every read moves forward. Fixed-width reads are built from single-bit reads. The unsigned and
 * signed exponential-Golomb decoders are built on those. Reading past the last byte throws an
 * index exception.
 */
namespace SolveTro
{
    public class BitStreamReader
    {
        private int _curPos;
        private readonly byte[] _bytes;

        public BitStreamReader(byte[] bytes)
        {
            _bytes = bytes;
            _curPos = 0;
        }

        public int ReadU1()
        {
            var bytePos = _curPos / 8;
            // Bit 0 of the cursor is the top bit of byte 0, so cursor 10 reads byte 1 with a shift
            // of 5.
            var bitPos = 7 - _curPos % 8;
            var result = (_bytes[bytePos] >> bitPos) & 0x01;
            _curPos++;
            return result;
        }

        public int ReadUn(int n)
        {
            int result = 0;
            for (; n > 0; n--)
            {
                result <<= 1;
                var bit = ReadU1();
                result |= bit;
            }
            return result;
        }

        public int ReadU8()
        {
            return ReadUn(8);
        }

        public int ReadUe()
        {
            var zeroCount = 0;
            int result = 0;
            for (; ReadU1() == 0 && zeroCount<32; zeroCount++)
            { }
            if (zeroCount > 0)
            {
                long tail = ReadUn(zeroCount);
                // Example: the bits 00101 give two zeros, then the 1 that ends the loop, then a
                // tail of 01, which is 1. The result is (1<<2)-1+1 = 4.
                result = (int)((1 << zeroCount) - 1 + tail);
            }
            return result;
        }

        public int ReadSe()
        {
            int result = ReadUe();
            // Odd codes become positive and even codes negative. Code 3 gives +2, code 4 gives -2,
            // and code 0 gives 0.
            var sign = ((result & 1) << 1) - 1;
            result = ((result >> 1) + (result & 1)) * sign;
            return result;
        }
    }
}
