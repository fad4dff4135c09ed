using System;
using System.Runtime.InteropServices;
using FaceRecognition;

/// <summary>
/// The engine's face indexes as bytes (for the face database and the events), and the engine's
/// comparison of two such byte indexes.
/// </summary>
internal class FaceMatcher : IFaceMatcher
{
	public byte[] Save(IntPtr index)
	{
		IntPtr buffer = IntPtr.Zero;
		int length = 0;
		ThreeDiViNative.AllocationDelegate allocate = size =>
		{
			length = size;
			buffer = Marshal.AllocHGlobal(size);
			return buffer;
		};
		try
		{
			Check(ThreeDiViNative.SaveIndex(index, allocate));
			var bytes = new byte[length];
			Marshal.Copy(buffer, bytes, 0, length);
			return bytes;
		}
		finally
		{
			if (buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
	}

	public double Compare(byte[] first, byte[] second)
	{
		IntPtr a = Load(first);
		try
		{
			IntPtr b = Load(second);
			try
			{
				Check(ThreeDiViNative.CompareIndexes(a, b, out double likeness));
				return likeness;
			}
			finally
			{
				ThreeDiViNative.RemoveIndex(b);
			}
		}
		finally
		{
			ThreeDiViNative.RemoveIndex(a);
		}
	}

	private static IntPtr Load(byte[] bytes)
	{
		var pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
		try
		{
			Check(ThreeDiViNative.LoadIndex(pinned.AddrOfPinnedObject(), bytes.Length, out IntPtr index));
			return index;
		}
		finally
		{
			pinned.Free();
		}
	}

	private static void Check(uint code)
	{
		if (code != 0)
		{
			throw new FaceException(string.Format("Face index operation failed (error {0}): {1}.", code, ThreeDiViService.Describe(code)));
		}
	}
}
