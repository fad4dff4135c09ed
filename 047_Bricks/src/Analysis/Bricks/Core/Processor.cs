using System;

namespace Analysis.Bricks
{
	/// <summary>
	/// Base of every native processor: the options create a native block, each Process call hands
	/// one input record to it and wraps the native result record. Results stay valid until
	/// DisposeResult.
	/// </summary>
	public abstract class Processor<TOptions, TInput, TResult> : IDisposable
		where TOptions : unmanaged
		where TInput : unmanaged
		where TResult : unmanaged
	{
		private IntPtr _handle;

		public bool IsInitialized
		{
			get { return _handle != IntPtr.Zero; }
		}

		/// <summary>
		/// Creates the native block from the options; a second call replaces the block.
		/// </summary>
		public unsafe void Initialize(TOptions options)
		{
			ReleaseHandle();
			_handle = CreateNativeOptions((FrameIndex*)&options);
			if (_handle == IntPtr.Zero)
				throw new InvalidOperationException(GetType().Name + ": the native block was not created");
		}

		public unsafe SafeData<TResult> Process(SafeData<TInput> data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			CheckInitialized();
			TInput input = data.Target;
			HandleWrapper* result;
			NativeBridge.Check(NativeBridge.Process(_handle, &input, &result));
			var safe = ConvertResult(result);
			safe.NativeResult = (IntPtr)result;
			return safe;
		}

		/// <summary>
		/// Stage of a processor that accumulates frames (background, float image updaters);
		/// processors without history are always Ready.
		/// </summary>
		public UpdateState GetState()
		{
			CheckInitialized();
			return (UpdateState)NativeBridge.GetState(_handle);
		}

		/// <summary>
		/// Frees the native result behind the wrapper and the wrapper's own data.
		/// </summary>
		public void DisposeResult(SafeData<TResult> result)
		{
			if (result == null)
				return;
			if (result.NativeResult != IntPtr.Zero && _handle != IntPtr.Zero)
				NativeBridge.ReleaseResult(_handle, result.NativeResult);
			result.NativeResult = IntPtr.Zero;
			result.Dispose();
		}

		protected abstract unsafe IntPtr CreateNativeOptions(FrameIndex* opt);

		protected abstract unsafe SafeData<TResult> ConvertResult(HandleWrapper* resptr);

		public void Dispose()
		{
			ReleaseHandle();
			GC.SuppressFinalize(this);
		}

		~Processor()
		{
			ReleaseHandle();
		}

		private void CheckInitialized()
		{
			if (_handle == IntPtr.Zero)
				throw new InvalidOperationException(GetType().Name + " is not initialized");
		}

		private void ReleaseHandle()
		{
			if (_handle != IntPtr.Zero)
				NativeBridge.Release(ref _handle);
		}
	}
}
