using System;

namespace Analysis.Bricks
{
	/// <summary>
	/// Managed holder of one native record: an input handed to a processor or a copy of a native
	/// result. Subclasses release what they pinned or copied in DisposeInternalData.
	/// </summary>
	public class SafeData<T> : IDisposable where T : struct
	{
		private bool _disposed;

		/// <summary>
		/// The native result this record was copied from; the processor frees it in DisposeResult.
		/// </summary>
		internal IntPtr NativeResult;

		protected SafeData()
		{
		}

		public SafeData(T target)
		{
			Target = target;
		}

		public T Target { get; protected set; }

		public bool IsDisposed
		{
			get { return _disposed; }
		}

		protected virtual void DisposeInternalData()
		{
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			DisposeInternalData();
		}
	}
}
