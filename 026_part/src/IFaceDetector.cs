using System;
using System.Collections.Generic;

/// <summary>
/// Runs a face finder on a BGR24 frame (rows of 3 × width bytes).
/// </summary>
internal interface IFaceDetector
{
	/// <summary>The faces found, each with the engine's index of it (to be freed by the caller).</summary>
	List<NativeFace> Detect(IFaceIndex index, IntPtr frame, int width, int height);
}
