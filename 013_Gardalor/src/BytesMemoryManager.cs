using System;
using System.ServiceModel.Channels;

namespace Gardalor
{
    /// <summary>
    /// Hands out counted byte buffers from a pool; a buffer returns to the pool when its last
    /// reference is disposed.
    /// </summary>
    public class BytesMemoryManager : IBytesMemoryManager
    {
        private readonly BufferManager _pool;

        public BytesMemoryManager(long maxPoolSize, int maxBufferSize)
        {
            _pool = BufferManager.CreateBufferManager(maxPoolSize, maxBufferSize);
        }

        public IReferencedBytes CreateReferencedBytes(int size)
        {
            // The pool may hand out a larger buffer; the reference covers only size bytes.
            return new ReferencedBytes(_pool.TakeBuffer(size), 0, size, _pool.ReturnBuffer);
        }

        public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes)
        {
            return CreateReferencedBytesFrom(bytes, 0, bytes.Length);
        }

        public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes, int offset, int count)
        {
            var result = CreateReferencedBytes(count);
            System.Buffer.BlockCopy(bytes, offset, result.Buffer, result.Offset, count);
            return result;
        }

        public void Dispose()
        {
            _pool.Clear();
        }
    }

    public static class MemoryManagerFactory
    {
        /// <summary>
        /// A manager pooling up to maxPoolSize bytes in buffers of up to maxBufferSize bytes.
        /// </summary>
        public static IBytesMemoryManager GetMemoryManager(long maxPoolSize, int maxBufferSize)
        {
            return new BytesMemoryManager(maxPoolSize, maxBufferSize);
        }
    }
}
