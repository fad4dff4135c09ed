using System;
using System.ServiceModel.Channels;

namespace Gardalor
{
    /// <summary>
    /// Класс буферов кадров 
    /// </summary>
    public class ReusableBytesStorage : IReusableStorage<byte>
    {
        private readonly BufferManager _bufferManager;

        public ReusableBytesStorage()
        {
            // Pool limits: at most 16 MB pooled in total, and each buffer up to 256 KB.
            _bufferManager = BufferManager.CreateBufferManager(16 * 1024 * 1024, 256 * 1024);
        }

        #region Implementation of IReusableStorage<Byte>

        /// <summary>
        /// Получить буфер байт SDK 
        /// </summary>
        /// <param name="size"> размер буфера </param>
        /// <returns></returns>
        public byte[] AcquireData(int size)
        {
            // The returned buffer can be larger than size, so callers must track the length
            // themselves.
            return _bufferManager.TakeBuffer(size);
        }

        /// <summary>
        /// Вернуть буфер в класс. 
        /// </summary>
        /// <param name="array"></param>
        public void ReleaseData(byte[] array)
        {
            // Only buffers taken from this manager may be returned here.
            _bufferManager.ReturnBuffer(array);
        }
        #endregion
    }
}
