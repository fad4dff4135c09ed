// Stand-in for the zlib inflater that 056_part reads the camera's compressed data with (ZInputStream of the
// zlib.net library, not served here): a zlib stream is a 2-byte header, deflate data and a checksum, so it is
// read with the framework's DeflateStream after the header.
using System.IO;
using System.IO.Compression;

namespace zlib
{
    public class ZInputStream
    {
        private readonly Stream _inflater;

        public ZInputStream(Stream input)
        {
            input.ReadByte();
            input.ReadByte();
            _inflater = new DeflateStream(input, CompressionMode.Decompress, true);
        }

        /// <summary>Up to count inflated bytes into buffer at offset; 0 at the end of the data.</summary>
        public int read(byte[] buffer, int offset, int count)
        {
            return _inflater.Read(buffer, offset, count);
        }
    }
}
