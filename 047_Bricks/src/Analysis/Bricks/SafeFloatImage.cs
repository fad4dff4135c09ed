/*
 * Wraps a float image as a MatrixRecord whose Row is the width, Column the height, and Values a
 * float pointer. The internal constructor copies the fields of a native record. The public one
 * pins a managed array so the pointer stays valid until Dispose releases the pinner.
 */
using System;

namespace Analysis.Bricks
{
	public class SafeFloatImage : SafeData<MatrixRecord>
	{
		private ArrayPinner _pinner;

		internal unsafe SafeFloatImage(MatrixRecord image)
		{
			Target = new MatrixRecord()
			{
				Row = image.Row,
				Column = image.Column,
				Values = image.Values
			};
		}

		public unsafe SafeFloatImage(int width, int height, float[] data)
		{
			_pinner = new ArrayPinner(data);
			Target = new MatrixRecord
			{
				Row = width,
				Column = height,
				Values = (float*)((IntPtr)_pinner.Address).ToPointer()
			};
		}

		public int Width { get { return Target.Row; } }
		public int Height { get { return Target.Column; } }

		public unsafe float this[int index]
		{
			get { return Target.Values[index]; }
		}

		/// <summary>
		/// Row-major indexing with stride Width (Target.Row), e.g. row 2, column 3 of an image 5 wide
		/// reads element 13.
		/// </summary>
		public unsafe float this[int row, int column]
		{
			get { return Target.Values[column + row * Target.Row]; }
		}

		/// <summary>
		/// Only the public constructor sets _pinner, so for a wrapped native record this does
		/// nothing.
		/// </summary>
		protected override void DisposeInternalData()
		{
			_pinner?.Dispose();
			_pinner = null;
		}

	}
}
