/*
 * Holds one video frame: its timestamp, pixel size, row stride, bits per pixel and pixel bytes
 * behind IReferencedBytes. Instances come only from CreateReferenced or CreateReferencedImageCopy,
 * and each holds its own object from CreateReferencedBytesCopy, which its Dispose releases. After
 * Dispose, every getter, TryGetUnsafeBytes and both copy methods throw ObjectDisposedException
 * through CheckDisposed.
 */
using System;

namespace Gardalor
{
    /// <summary>
    /// Образ кадра видеопотока
    /// </summary>
    public class ReferencedImage : IReferencedImage, IDisposable
    {
        private readonly DateTime _timestamp;
        private readonly System.Drawing.Size _size;
        private readonly int _stride;
        private readonly int _bitPerPixel;
        private readonly IReferencedBytes _referencedBytes;

        /// <summary>
        /// Volatile so a getter on another thread sees the flag set by Dispose rather than a cached
        /// false.
        /// </summary>
        private volatile bool _disposed;

        public DateTime Timestamp
        {
            get
            {
                CheckDisposed();
                return _timestamp;
            }
        }

        /// <summary>
        /// Размер образа
        /// </summary>
        public System.Drawing.Size Size
        {
            get
            {
                CheckDisposed();
                return _size;
            }
        }

        /// <summary>
        /// Сколько байтов занимает в памяти одна строка образа
        /// </summary>
        public int Stride
        {
            get
            {
                CheckDisposed();
                return _stride;
            }
        }

        /// <summary>
        /// Число битов, занятых одним пикселем образа
        /// </summary>
        public int BitPerPixel
        {
            get
            {
                CheckDisposed();
                return _bitPerPixel;
            }
        }

        public IReferencedBytes ReferencedBytes
        {
            get
            {
                CheckDisposed();
                return _referencedBytes;
            }
        }

        public static ReferencedImage CreateReferenced(DateTime timestamp, System.Drawing.Size size, int stride, int bitPerPixel, IReferencedBytes referencedBytes)
        {
            return new ReferencedImage(timestamp, size, stride, bitPerPixel, referencedBytes);
        }

        private ReferencedImage(DateTime timestamp, System.Drawing.Size size, int stride, int bitPerPixel, IReferencedBytes referencedBytes)
        {
            // The check comes before the copy call below, which would otherwise fail with a
            // NullReferenceException instead.
            if (referencedBytes == null)
            {
                throw new ArgumentNullException("referencedBytes");
            }

            // Size, stride and bit depth are stored as given; nothing checks them against each
            // other or against the byte length.
            _timestamp = timestamp;
            _size = size;
            _stride = stride;
            _bitPerPixel = bitPerPixel;
            // Keeps the object returned by CreateReferencedBytesCopy, not the argument, so this
            // image's Dispose releases only that object and the caller keeps the one it passed in.
            _referencedBytes = referencedBytes.CreateReferencedBytesCopy();
        }

        /// <summary>
        /// The image's bytes pinned for native code, valid until the returned object is disposed.
        /// </summary>
        public IUnsafeBytes TryGetUnsafeBytes()
        {
            CheckDisposed();
            // Each call builds a new UnsafeBytes over the same referenced bytes, so every returned
            // object is disposed separately.
            return new UnsafeBytes(_referencedBytes);
        }

        public void Dispose()
        {
            _referencedBytes.Dispose();
            _disposed = true;
        }

        public IReferencedData CreateReferencedCopy()
        {
            return CreateReferencedImageCopy();
        }

        public ReferencedImage CreateReferencedImageCopy()
        {
            CheckDisposed();
            // Passing ReferencedBytes makes the constructor take a fresh
            // CreateReferencedBytesCopy, so the new image is disposed independently of this one.
            return new ReferencedImage(Timestamp, Size, Stride, BitPerPixel, ReferencedBytes);
        }

        private void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("ReadonlyImageData");
            }
        }
    }
}
