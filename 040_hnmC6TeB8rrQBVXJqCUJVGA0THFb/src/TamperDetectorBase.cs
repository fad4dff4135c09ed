/*
 * Base class for tamper detectors that turn an RGB frame into gray levels and judge it against the
 * scene background. Detect converts the frame, asks the subclass to analyse and judge it, and
 * reports tampering only when that judgement holds and more than half of the pixels are marked
 * background. ToGrayscale is the only place that sets Width, Height and PixelCount, so whichever
 * image was converted last decides them for the histogram and export helpers.
 */
using System;
using System.IO;
using CommonTools;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Interfaces;
using Tampering.Common;

public abstract class TamperDetectorBase
{
    #region Global fields
	protected const float BackgroundRatioThreshold = 0.5f;
	protected const int FrameCount = 20;
	protected const int BinCount = 51;
	protected const float HalfThreshold = 0.5f;

	protected int Width
	{
		get
		{
			return width;
		}
		private set
		{
			width = value;
		}
	}
	protected int Height
	{
		get
		{
			return height;
		}
		private set
		{
			height = value;
		}
	}
	protected int PixelCount
	{
		get
		{
			return pixelCount;
		}
		private set
		{
			pixelCount = value;
		}
	}
	private int width;
	private int height;
	private int pixelCount;
	protected int exportCounter;
	protected bool[] backgroundMask;
	public const string ExportDirectory = "D:\\Tampering\\Comp results\\PluginDebug\\";

	#endregion

	#region Constructor functions

	protected TamperDetectorBase()
	{
		exportCounter = 0;
	}

	#endregion

	#region Core functions

	protected abstract DetectionResultBase ComputeAnalysis(byte[] gray, Gardalor.Analysis.BackgroundImage background);

	protected abstract bool IsTampered(TamperDetectorBase.DetectionResultBase result);

	protected abstract Tampering.Common.TamperingType ToTamperingType(bool tampered);

	public Tampering.Common.TamperingType Detect(Gardalor.ImageData image, Gardalor.Analysis.BackgroundImage background, bool[] mask)
	{
		// Must run before ComputeAnalysis, because it sets the PixelCount the subclass histograms
		// use.
		byte[] gray = ToGrayscale(image);
		bool[] isBackground = GetBackgroundMask(background);
		// The background share below comes from the background image's own flags, not from this
		// mask.
		backgroundMask = mask;
		float backgroundRatio = ComputeBackgroundRatio(isBackground);
		TamperDetectorBase.DetectionResultBase result = ComputeAnalysis(gray, background);
		// The subclass check always runs first, whatever the background share.
		bool tampered = IsTampered(result) && backgroundRatio > 0.5f;
		return ToTamperingType(tampered);
	}

	#endregion

	#region MyRegion

	protected ExtrapolationState ComputeExtrapolation(ExtrapolationState state)
	{
		// Current is not carried over, so the caller sets it before each call; in the formula Step
		// holds the value from two calls back.
		ExtrapolationState next = new TamperDetectorBase.ExtrapolationState(){Curvature = 0f};
		if (state.Step > 0f)
		{
			// E.g. Current 30, Previous 20, Step 10 gives (90 - 80 + 10) / 20 = 1.
			next.Curvature = (3f * state.Current - 4f * state.Previous + state.Step) / (state.Step * 2f);
		}
		next.Step = state.Previous;
		next.Previous = state.Current;
		return next;
	}

	protected byte[] ToGrayscale(Gardalor.ImageData image)
	{
		Width = image.Width;
		Height = image.Height;
		PixelCount = Width * Height;
		byte[] rgb = image.Data;
		byte[] gray = new byte[PixelCount];
		for (int i = 0; i < PixelCount; i++)
		{
			int offset = 3 * i;
			// Each pixel takes three bytes, passed last byte first.
			gray[i] = (byte)ColorConversion.RgbToGray((double)rgb[offset + 2], (double)rgb[offset + 1], (double)rgb[offset], (byte)0);
		}
		return gray;
	}

	protected bool[] GetBackgroundMask(Gardalor.Analysis.BackgroundImage background)
	{
		return background.IsBackground;
	}

	protected byte[] GetBackgroundGray(Gardalor.Analysis.BackgroundImage background)
	{
		return ToGrayscale(background.Background);
	}

	public static float ComputeBackgroundRatio(bool[] isBackground)
	{
		int count = 0;
		for (int i = 0; i < isBackground.Length; i++)
		{
			if (isBackground[i])
			{
				count++;
			}
		}
		// An empty array gives 0 / 0, which is NaN, and NaN > 0.5 is false, so Detect then reports
		// no tampering.
		return (float)count / (float)isBackground.Length;
	}

	protected void SaveMatrix(float[,] values, string name)
	{
		// SaveMatrix and SaveVector share exportCounter, so each call writes a new numbered file.
		StreamWriter writer = new StreamWriter(ExportDirectory + name + Convert.ToString(exportCounter) + ".txt");
		exportCounter++;
		for (int y = 0; y < Height; y++)
		{
			for (int x = 0; x < Width; x++)
			{
				writer.WriteLine(Convert.ToString(x) + "; " + Convert.ToString(y) + "; " + Convert.ToString(values[y, x]));
			}
		}
		writer.Close();
	}

	protected void SaveVector(float[] values, string name, int columns, int rows)
	{
		StreamWriter writer = new StreamWriter(ExportDirectory + name + Convert.ToString(exportCounter) + ".txt");
		exportCounter++;
		int index = 0;
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				writer.WriteLine(Convert.ToString(x) + "; " + Convert.ToString(y) + "; " + Convert.ToString(values[index]));
				index++;
			}
		}
		writer.Close();
	}

	protected static void SaveIntArray(int[] values, string name, int number, int count)
	{
		StreamWriter writer = new StreamWriter(ExportDirectory + name + Convert.ToString(number) + ".txt");
		for (int i = 0; i < count; i++)
		{
			writer.WriteLine(Convert.ToString(i) + "; " + Convert.ToString(values[i]));
		}
		writer.Close();
	}

	protected static int[] BuildHistogram(byte[] data, string name, int bins, int count)
	{
		int[] histogram = new int[bins];
		for (int i = 0; i < bins; i++)
		{
			histogram[i] = 0;
		}
		for (int i = 0; i < count; i++)
		{
			// Maps 0..255 onto 0..bins-1, e.g. with 51 bins 128 goes to bin 25 and 255 to bin 50.
			int bin = data[i] * (bins - 1) / 255;
			histogram[bin]++;
		}
		return histogram;
	}

	protected static int FindPeakIndex(int[] histogram, int start, int end)
	{
		int peak = start;
		for (int i = start; i < end; i++)
		{
			// Strict comparison keeps the earliest bin on ties; end is exclusive.
			if (histogram[i] > histogram[peak])
			{
				peak = i;
			}
		}
		return peak;
	}

	protected static int FindMedianIndex(int[] histogram, int bins, int columns, int rows)
	{
		int index = 0;
		// Returns the bin after the one where the running sum reaches half of columns * rows:
		// counts 3, 4, 5 with 10 pixels stop at sum 7 and return 2; the result never exceeds bins.
		for (int sum = 0, half = columns * rows / 2; sum < half && index < bins; sum += histogram[index], index++)
		{
		}
		return index;
	}

	protected float ComputeRatio(int count, int total)
	{
		return (float)count / (float)total;
	}

	protected byte[] ComputeAbsDifference(byte[] first, byte[] second)
	{
		byte[] difference = new byte[first.Length];
		for (int i = 0; i < first.Length; i++)
		{
			// The subtraction happens in int, so the magnitude stays within 0..255 and fits a
			// byte; second must be at least as long as first.
			difference[i] = (byte)System.Math.Abs(first[i] - second[i]);
		}
		return difference;
	}

	protected float SmoothAt(int[] values, int index, int length)
	{
		float sum = values[index];
		if (index > 0)
		{
			sum += values[index - 1];
		}
		if (index < length - 1)
		{
			sum += values[index + 1];
		}
		return sum;
	}

	protected float ComputeAverageBefore(int[] values, int count, int divisor)
	{
		float sum = 0f;
		for (int i = 0; i < count; i++)
		{
			sum += values[i];
		}
		// The division is in float, so a divisor of 0 gives infinity or NaN rather than throwing.
		return sum / divisor;
	} 
	#endregion

	protected struct ExtrapolationState
	{
		public float Current;
		public float Previous;
		public float Step;
		public float Curvature;
	}

	public abstract class DetectionResultBase
	{
		protected DetectionResultBase()
		{
		}
	}
}
