using System;
using System.Threading;

namespace Gardalor
{
    /// <summary>
    /// A counted reference to a range of a byte buffer. Copies share the buffer; when the last
    /// reference is disposed the buffer goes back to its owner (a memory manager), if it has one.
    /// </summary>
    public class ReferencedBytes : IReferencedBytes
    {
        private readonly byte[] _buffer;
        private readonly int _offset;
        private readonly int _length;
        private readonly Counter _counter;
        private int _disposed;

        public ReferencedBytes(byte[] buffer)
            : this(buffer, 0, buffer.Length, (Action<byte[]>)null)
        {
        }

        /// <summary>A reference to the data of a reusable array; the array loses its consumer when the last reference goes.</summary>
        public ReferencedBytes(ReusableArray<byte> array)
            : this(array.Data, array.Offset, array.Length, b => array.DelConsumers(1))
        {
        }

        internal ReferencedBytes(byte[] buffer, int offset, int length, Action<byte[]> release)
            : this(buffer, offset, length, new Counter(buffer, release))
        {
        }

        private ReferencedBytes(byte[] buffer, int offset, int length, Counter counter)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset < 0 || length < 0 || offset + length > buffer.Length)
                throw new ArgumentOutOfRangeException("length");
            _buffer = buffer;
            _offset = offset;
            _length = length;
            _counter = counter;
        }

        public int Offset { get { return _offset; } }

        public int Length { get { return _length; } }

        public byte[] Buffer { get { return _buffer; } }

        public byte this[int relativeIndex]
        {
            get { return _buffer[_offset + CheckIndex(relativeIndex)]; }
            set { _buffer[_offset + CheckIndex(relativeIndex)] = value; }
        }

        public IReferencedBytes CreateReferencedBytesCopy()
        {
            return CreateSubReferencedBytes(0, _length);
        }

        public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
        {
            if (startIndex < 0 || length < 0 || startIndex + length > _length)
                throw new ArgumentOutOfRangeException("length");
            _counter.Add();
            return new ReferencedBytes(_buffer, _offset + startIndex, length, _counter);
        }

        public IReferencedData CreateReferencedCopy()
        {
            return CreateReferencedBytesCopy();
        }

        public void Dispose()
        {
            // Each reference releases its share once.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
                _counter.Release();
        }

        private int CheckIndex(int relativeIndex)
        {
            if (relativeIndex < 0 || relativeIndex >= _length)
                throw new IndexOutOfRangeException();
            return relativeIndex;
        }

        private sealed class Counter
        {
            private readonly byte[] _buffer;
            private readonly Action<byte[]> _release;
            private int _count = 1;

            public Counter(byte[] buffer, Action<byte[]> release)
            {
                _buffer = buffer;
                _release = release;
            }

            public void Add()
            {
                Interlocked.Increment(ref _count);
            }

            public void Release()
            {
                if (Interlocked.Decrement(ref _count) == 0 && _release != null)
                    _release(_buffer);
            }
        }
    }
}
