using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FaceRecognition;

/// <summary>
/// Runs the engine's search and reads its result records.
/// </summary>
internal class DefaultFaceDetector : IFaceDetector
{
	public List<NativeFace> Detect(IFaceIndex index, IntPtr frame, int width, int height)
	{
		uint code = ThreeDiViNative.Analyse(index.Capturer, frame, width, height, out IntPtr result, out int size, true);
		if (code != 0)
		{
			throw new FaceException(string.Format("Face search failed (error {0}): {1}.", code, ThreeDiViService.Describe(code)));
		}

		var faces = new List<NativeFace>();
		int recordSize = Marshal.SizeOf(typeof(NativeFace));
		for (int offset = 0; offset + recordSize <= size; offset += recordSize)
		{
			faces.Add((NativeFace)Marshal.PtrToStructure(result + offset, typeof(NativeFace)));
		}

		return faces;
	}
}
