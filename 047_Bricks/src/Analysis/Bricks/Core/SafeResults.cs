using System;
using System.Runtime.InteropServices;

namespace Analysis.Bricks
{
	// Copies of the native result records. The memory they point to belongs to the native block
	// until the processor's DisposeResult.

	public class SafeImageOperationResult : SafeData<BufferHandle>
	{
		internal SafeImageOperationResult(BufferHandle result) { Target = result; }

		public unsafe SafeImage Image { get { return new SafeImage(*Target.Buffer); } }
	}

	public class SafeFilterResult : SafeData<HandlePointer>
	{
		internal SafeFilterResult(HandlePointer result) { Target = result; }

		public unsafe SafeImage Image { get { return new SafeImage(*Target.Body); } }
	}

	public class SafeBackgroundResult : SafeData<HandlePointer>
	{
		internal SafeBackgroundResult(HandlePointer result) { Target = result; }

		public unsafe SafeImage Background { get { return new SafeImage(*Target.Body); } }

		/// <summary>A byte of the background image.</summary>
		public unsafe byte this[int index] { get { return Target.Body->Data[index]; } }
	}

	public class SafeRectExtractorResult : SafeData<ElementLink>
	{
		internal SafeRectExtractorResult(ElementLink result) { Target = result; }

		public unsafe SafeImage Frame { get { return new SafeImage(*Target.Target); } }
	}

	public class SafeColorComparingOutputData : SafeData<ValueRecord>
	{
		internal SafeColorComparingOutputData(ValueRecord result) { Target = result; }

		public double Value { get { return Target.Value; } }
	}

	public class SafeContourRateMeasuringOutputData : SafeData<TimestampedValue>
	{
		internal SafeContourRateMeasuringOutputData(TimestampedValue result) { Target = result; }

		public double Value { get { return Target.Timestamp; } }
	}

	public class SafeContourResult : SafeData<NodeLink>
	{
		internal SafeContourResult(NodeLink result) { Target = result; }

		public unsafe SafeContour Contour { get { return new SafeContour(*Target.Node); } }
	}

	public class SafeContourIntersectionProcessorResult : SafeData<CountedIdentity>
	{
		internal SafeContourIntersectionProcessorResult(CountedIdentity result) { Target = result; }

		public int Count { get { return Target.Count; } }
	}

	public class SafeContourMaskProcessorResult : SafeData<BufferLink>
	{
		internal SafeContourMaskProcessorResult(BufferLink result) { Target = result; }

		public unsafe int Width { get { return Target.Buffer->Width; } }
		public unsafe int Height { get { return Target.Buffer->Height; } }

		/// <summary>
		/// The mask rows are Width bytes long with no padding.
		/// </summary>
		public unsafe byte[] ToArray()
		{
			var bytes = new byte[Width * Height];
			if (bytes.Length > 0)
				Marshal.Copy((IntPtr)Target.Buffer->Data, bytes, 0, bytes.Length);
			return bytes;
		}
	}

	public class SafeOFLineResult : SafeData<PointerRecord>
	{
		internal SafeOFLineResult(PointerRecord result) { Target = result; }

		public int FlowVectorSize { get { return Target.Count; } }

		public unsafe float this[int index]
		{
			get
			{
				if (index < 0 || index >= Target.Count)
					throw new ArgumentOutOfRangeException("index");
				return Target.Values[index];
			}
		}
	}

	public class SafeClustererResult : SafeData<IndexedRef>
	{
		internal SafeClustererResult(IndexedRef result) { Target = result; }

		public int Count { get { return Target.Index; } }

		public unsafe SafeCluster this[int index]
		{
			get
			{
				if (index < 0 || index >= Target.Index)
					throw new ArgumentOutOfRangeException("index");
				return new SafeCluster(Target.Ref[index]);
			}
		}
	}

	/// <summary>
	/// One response of a classifier: a box relative to the searched frame and its score.
	/// </summary>
	public struct ClassificationResponse
	{
		public NativeBox Rect;
		public double ClassificationScore;
	}

	public class SafeClassificationResult : SafeData<CountedHandle2>
	{
		internal SafeClassificationResult(CountedHandle2 result) { Target = result; }

		public int ResponseCount { get { return Target.Count; } }

		public unsafe ClassificationResponse this[int index]
		{
			get
			{
				if (index < 0 || index >= Target.Count)
					throw new ArgumentOutOfRangeException("index");
				WeightedValue response = Target.Owner[index];
				return new ClassificationResponse
				{
					Rect = *(NativeBox*)&response.Value,
					ClassificationScore = response.Weight
				};
			}
		}
	}
}
