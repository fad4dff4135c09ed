using System;
using System.Runtime.InteropServices;

namespace Gardalor
{
    /// <summary>
    /// Referenced bytes pinned for native code: Ptr stays valid until Dispose.
    /// </summary>
    public class UnsafeBytes : IUnsafeBytes
    {
        private readonly IReferencedBytes _bytes;
        private GCHandle _pin;

        public UnsafeBytes(IReferencedBytes bytes)
        {
            _bytes = bytes.CreateReferencedBytesCopy();
            _pin = GCHandle.Alloc(_bytes.Buffer, GCHandleType.Pinned);
        }

        public IntPtr Ptr
        {
            get { return _pin.AddrOfPinnedObject() + _bytes.Offset; }
        }

        public int Length
        {
            get { return _bytes.Length; }
        }

        public IUnsafeBytes CreateSubBytes(int offset)
        {
            using (var sub = _bytes.CreateSubReferencedBytes(offset, _bytes.Length - offset))
                return new UnsafeBytes(sub);
        }

        public IReferencedData CreateReferencedCopy()
        {
            return new UnsafeBytes(_bytes);
        }

        public void Dispose()
        {
            if (_pin.IsAllocated)
            {
                _pin.Free();
                _bytes.Dispose();
            }
        }
    }
}
