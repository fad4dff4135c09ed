using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.Analysis;

/// <summary>
/// Finds the faces of BGR24 frames with one face finder of the engine (set up for the frame size)
/// and gives each face's place as fractions of the frame and its index as bytes.
/// </summary>
internal class ThreeDiViFaceRecognizer : IFaceRecognizer
{
	private readonly IFaceDetector _detector;
	private readonly IFaceIndex _index;
	private readonly IFaceMatcher _matcher;

	public ThreeDiViFaceRecognizer(IFaceDetector detector, IFaceIndex index, IFaceMatcher matcher)
	{
		_detector = detector;
		_index = index;
		_matcher = matcher;
	}

	public VAPixelFormat GetPixelFormat()
	{
		return VAPixelFormat.BGR24;
	}

	public List<FoundFace> Search(DateTime timestamp, byte[] data, int width, int height, int stride)
	{
		// The engine reads rows of exactly 3 × width bytes.
		byte[] packed = data;
		if (stride != width * 3)
		{
			packed = new byte[width * 3 * height];
			for (int y = 0; y < height; y++)
			{
				Buffer.BlockCopy(data, y * stride, packed, y * width * 3, width * 3);
			}
		}

		var found = new List<FoundFace>();
		var pinned = GCHandle.Alloc(packed, GCHandleType.Pinned);
		try
		{
			foreach (var face in _detector.Detect(_index, pinned.AddrOfPinnedObject(), width, height))
			{
				try
				{
					var bounds = face.Bounds;
					var location = new Rect((double)bounds.Left / width, (double)bounds.Top / height, (double)bounds.Width / width, (double)bounds.Height / height);
					found.Add(new FoundFace(timestamp, location, _matcher.Save(face.Index)));
				}
				finally
				{
					ThreeDiViNative.RemoveIndex(face.Index);
				}
			}
		}
		finally
		{
			pinned.Free();
		}

		return found;
	}

	public void Dispose()
	{
		_index.Dispose();
	}
}
