using System;
using System.Runtime.InteropServices;

namespace Analysis.Bricks
{
	/// <summary>
	/// An image handed to or returned by native code. The pixels are not copied: the caller keeps
	/// the buffer alive (pinned) while the image is in use. The fifth native field carries the
	/// frame timestamp in ticks, as the callers pass it.
	/// </summary>
	public class SafeImage : SafeData<PixelBuffer>
	{
		public unsafe SafeImage(IntPtr data, int width, int height, int stride, ulong timestamp)
		{
			Target = new PixelBuffer
			{
				Data = (byte*)data,
				Width = width,
				Height = height,
				Stride = stride,
				Length = timestamp
			};
		}

		internal SafeImage(PixelBuffer image)
		{
			Target = image;
		}

		public int Width { get { return Target.Width; } }
		public int Height { get { return Target.Height; } }
		public int Stride { get { return Target.Stride; } }
		public ulong Timestamp { get { return Target.Length; } }

		/// <summary>
		/// Copies Stride * Height bytes out of the image.
		/// </summary>
		public unsafe byte[] ToArray()
		{
			var bytes = new byte[Target.Stride * Target.Height];
			if (bytes.Length > 0)
				Marshal.Copy((IntPtr)Target.Data, bytes, 0, bytes.Length);
			return bytes;
		}
	}

	/// <summary>
	/// A contour: a run of points, either from native output or backed by a pinned managed array.
	/// </summary>
	public class SafeContour : SafeData<EdgeSegment>
	{
		private ArrayPinner _pinner;

		internal SafeContour(EdgeSegment contour)
		{
			Target = contour;
		}

		public unsafe SafeContour(FloatPoint[] points)
		{
			_pinner = new ArrayPinner(points);
			Target = new EdgeSegment
			{
				Segment = (FloatPoint*)_pinner.Address,
				Index = points.Length
			};
		}

		public int Count { get { return Target.Index; } }

		public unsafe FloatPoint this[int index]
		{
			get
			{
				if (index < 0 || index >= Target.Index)
					throw new ArgumentOutOfRangeException("index");
				return Target.Segment[index];
			}
		}

		protected override void DisposeInternalData()
		{
			_pinner?.Dispose();
			_pinner = null;
		}
	}
}
