using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Analysis.Bricks
{
	/// <summary>
	/// A box in coordinates relative to the frame (0..1); same layout as GradientSample.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct NativeBox
	{
		public PointF Location;
		public SizeF Size;
	}

	public class ScaleOptions
	{
		/// <summary>
		/// Lowest classifier response (0..1) reported as a detection.
		/// </summary>
		public float EventResponseThreshold;
	}

	/// <summary>
	/// Options of a classification processor, turned into its native option record.
	/// </summary>
	public class ProcessorOptions
	{
		/// <summary>
		/// Step of the search window in pixels of the searched frame.
		/// </summary>
		public double DetectionStep;
		public bool UseTrueDetect;
		/// <summary>
		/// Smallest window height as a fraction of the frame height.
		/// </summary>
		public double ObjectMinSize;
		public ScaleOptions ClassificationParameters = new ScaleOptions();

		public static implicit operator TripleScore(ProcessorOptions options)
		{
			return new TripleScore
			{
				Key = new ScoredIndex { Score = options.ClassificationParameters?.EventResponseThreshold ?? 0f },
				ValueA = options.DetectionStep,
				ValueB = options.UseTrueDetect ? 1 : 0,
				ValueC = options.ObjectMinSize
			};
		}
	}

	/// <summary>
	/// Boxes to search, pinned for native code.
	/// </summary>
	public class SafeRectArray : SafeData<CountedPointer>
	{
		private ArrayPinner _pinner;

		public unsafe SafeRectArray(NativeBox[] boxes)
		{
			_pinner = new ArrayPinner(boxes);
			Target = new CountedPointer { Count = boxes.Length, Items = (GradientSample*)_pinner.Address };
		}

		protected override void DisposeInternalData()
		{
			_pinner?.Dispose();
			_pinner = null;
		}
	}

	/// <summary>
	/// Input of a classification processor: the frame, whether to search all of it (1) or only
	/// the boxes (0), and the boxes.
	/// </summary>
	public class SafeClassificationData : SafeData<ContourRecord>
	{
		public SafeClassificationData(SafeImage image, byte wholeFrame, SafeRectArray areas)
		{
			Target = new ContourRecord { Label = image.Target, Flag = wholeFrame, Tag = areas.Target };
		}
	}

	/// <summary>
	/// People classifier over gradient features (histograms of oriented gradients scored by a
	/// linear model in the native library).
	/// </summary>
	public sealed class CVHogSvmHumanClassifier : ClassificationProcessor
	{
		protected override unsafe IntPtr CreateNativeOptions(FrameIndex* opt)
		{
			IntPtr handle = IntPtr.Zero;
			NativeBridge.CreateHogSvmHumanClassifier(ref handle, (TripleScore*)opt);
			return handle;
		}
	}
}
