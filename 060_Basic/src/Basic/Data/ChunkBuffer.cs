using System;

namespace Basic.Data
{
    /// <summary>
    /// Collects the bytes of one download in a buffer of a fixed size; GetReceivedBytes hands them over and starts
    /// the buffer anew for the next one.
    /// </summary>
    public class ChunkBuffer
    {
        private readonly byte[] _buffer;

        public ChunkBuffer(int size)
        {
            _buffer = new byte[size];
        }

        /// <summary>Bytes written since the last GetReceivedBytes.</summary>
        public int SizeWritedData { get; private set; }

        public void Write(byte[] data, int offset, int count)
        {
            if (SizeWritedData + count > _buffer.Length)
                throw new InvalidOperationException(string.Format("The data is longer than the buffer ({0} bytes)", _buffer.Length));
            Buffer.BlockCopy(data, offset, _buffer, SizeWritedData, count);
            SizeWritedData += count;
        }

        /// <summary>The bytes written so far (in the buffer itself, valid until the next Write).</summary>
        public ByteDataChunk GetReceivedBytes()
        {
            var chunk = new ByteDataChunk(_buffer, 0, SizeWritedData);
            SizeWritedData = 0;
            return chunk;
        }
    }
}
