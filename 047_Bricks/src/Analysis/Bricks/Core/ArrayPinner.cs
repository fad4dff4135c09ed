using System;
using System.Runtime.InteropServices;

namespace Analysis.Bricks
{
	/// <summary>
	/// Pins a managed array so that native code can read it through Address until disposal.
	/// </summary>
	internal sealed class ArrayPinner : IDisposable
	{
		private GCHandle _handle;

		public ArrayPinner(Array array)
		{
			_handle = GCHandle.Alloc(array, GCHandleType.Pinned);
		}

		public IntPtr Address
		{
			get { return _handle.IsAllocated ? _handle.AddrOfPinnedObject() : IntPtr.Zero; }
		}

		public void Dispose()
		{
			if (_handle.IsAllocated)
				_handle.Free();
		}
	}
}
