/*
 * Writes debug output for a 4x4 motion grid to a fixed folder. The output is a side-by-side PNG of
 * background and frame with the grid drawn as colored cells, plus text reports of hits, samples
 * and gradients per cell. Files are named by the frame number padded to five digits, so a repeated
 * index overwrites earlier output. MotionSample is an immutable holder of one cell's values, from
 * which the reports derive the hit ratio; every array is read as 16 cells in row order.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Gardalor;
using Gardalor.Analysis;
using CommonTools;
using Tampering.Common;

internal static class DebugExporter
{
	#region Constants

	private const string OutputDirectory = "c:/temp/focus";

	#endregion

	#region Methods

	/// <summary>Saves an image of the masked background, the frame and the 4x4 motion grid</summary>
	/// <param name="background">Grayscale background (8 bit)</param>
	/// <param name="frame">Grayscale frame (8 bit)</param>
	/// <param name="current">Samples of the 16 grid cells</param>
	/// <param name="reference">Reference samples of the 16 grid cells</param>
	/// <param name="mask">Pixels highlighted on the background</param>
	/// <param name="size">Image size</param>
	/// <param name="index">Frame number</param>
	public static void ExportFrame(byte[] background, byte[] frame, MotionSample[] current, MotionSample[] reference, bool[] mask, Size size, int index)
	{
		#region Constants

		const int REGION_OFFSET_Y = 40;
		const int REGION_OFFSET_X = 20;

		#endregion

		// The canvas is twice as wide to hold both images and 40 pixels taller for the grid strip
		// below them.
		Bitmap canvas = new Bitmap(size.Width * 2, size.Height + REGION_OFFSET_Y, PixelFormat.Format32bppArgb);
		Bitmap backgroundBitmap = ToBitmap(background, size);
		Bitmap frameBitmap = ToBitmap(frame, size);

		using (Graphics graphics = Graphics.FromImage(canvas))
		{
			Color maskColor = Color.FromArgb(60, Color.Aqua);
			for (int y = 0; y < size.Height; y++)
			{
				for (int x = 0, pixel = y * size.Width; x < size.Width; x++, pixel++)
				{
					// The mask is indexed row by row like the gray buffers, so it needs at least
					// width * height entries.
					if (mask[pixel])
					{
						// SetPixel replaces the gray value with a mostly transparent aqua rather
						// than blending over it.
						backgroundBitmap.SetPixel(x, y, maskColor);
					}
				}
			}
			graphics.DrawImage(backgroundBitmap, new Point(0, 0));
			graphics.DrawImage(frameBitmap, new Point(size.Width, 0));

			SolidBrush stillBrush = new SolidBrush(Color.Lime);
			SolidBrush motionBrush = new SolidBrush(Color.Red);
			Pen normalPen = new Pen(Color.DarkGray);
			Pen hitPen = new Pen(Color.Aqua);

			for (int row = 0; row < 4; row++)
			{
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					// The 40-pixel-wide grid starts 20 pixels left of the seam between the two
					// images, so it straddles it, and fills the strip below them.
					Rectangle rectangle = new Rectangle(col * 10 + size.Width - REGION_OFFSET_X, row * 10 + size.Height, 10, 10);
					// A cell counts as still when its gradient is below 40 percent of its
					// reference: 30 against 100 is still, 50 against 100 is drawn red.
					bool isStill = current[cell].Gradient < 0.4f * reference[cell].Gradient;
					graphics.FillRectangle(isStill ? stillBrush : motionBrush, rectangle);
					graphics.DrawRectangle(current[cell].HitRatio >= 0.1f ? hitPen : normalPen, rectangle);
				}
			}
			stillBrush.Dispose();
			motionBrush.Dispose();
			normalPen.Dispose();
			hitPen.Dispose();
		}
		// Index 7 becomes 00007.png; nothing here creates the folder, so it must already exist.
		canvas.Save($"{OutputDirectory}/{index:D5}.png", ImageFormat.Png);
		frameBitmap.Dispose();
		backgroundBitmap.Dispose();
		canvas.Dispose();
	}

	/// <summary>Saves the hits, samples and hit ratio of the 4x4 grid</summary>
	/// <param name="samples">Samples of the 16 grid cells</param>
	/// <param name="index">Frame number</param>
	public static void WriteMotionReport(MotionSample[] samples, int index)
	{
		using (StreamWriter writer = File.CreateText($"{OutputDirectory}/{index:D5}.motion.txt"))
		{
			for (int row = 0; row < 4; row++)
			{
				string line = string.Empty;
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					// Each cell prints hits and samples right-aligned in six characters and the
					// ratio with five decimals, closed by a bar.
					line += $"{samples[cell].Hits,6} {samples[cell].Samples,6} {samples[cell].HitRatio:0.00000} | ";
				}
				writer.WriteLine(line);
			}
			writer.WriteLine();
		}
	}

	/// <summary>Saves the gradients of the 4x4 grid</summary>
	/// <param name="current">Samples of the 16 grid cells</param>
	/// <param name="reference">Reference samples of the 16 grid cells</param>
	/// <param name="index">Frame number</param>
	public static void WriteGradientReport(MotionSample[] current, MotionSample[] reference, int index)
	{
		using (StreamWriter writer = File.CreateText($"{OutputDirectory}/{index:D5}.grad.txt"))
		{
			for (int row = 0; row < 4; row++)
			{
				string line = string.Empty;
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					line += $"{current[cell].Gradient:00000} ";
				}
				line += "     ";
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					line += $"{reference[cell].Gradient:00000} ";
				}
				writer.WriteLine(line);
			}
			writer.WriteLine();
			for (int row = 0; row < 4; row++)
			{
				string line = string.Empty;
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					line += $"{current[cell].Gradient:00000} ";
				}
				line += "     ";
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					// The reference is truncated to an integer before taking 40 percent, so 123.9
					// gives 49.2, printed as 00049, while ExportFrame compares against the
					// untruncated value.
					float threshold = (int)reference[cell].Gradient * 0.4f;
					line += $"{threshold:00000} ";
				}
				writer.WriteLine(line);
			}
			writer.WriteLine("avg");
			for (int row = 0; row < 4; row++)
			{
				string line = string.Empty;
				for (int col = 0, cell = row * 4; col < 4; col++, cell++)
				{
					// Truncation leaves the decimal always zero, e.g. 12.7 prints as 012.0.
					float average = (int)reference[cell].AverageGradient;
					line += $"{average:000.0} ";
				}
				writer.WriteLine(line);
			}
		}
	}

	private static Bitmap ToBitmap(byte[] gray, Size size)
	{
		// The default pixel format is 32-bit ARGB, which lets the translucent mask color keep its
		// alpha.
		Bitmap bitmap = new Bitmap(size.Width, size.Height);
		for (int y = 0; y < size.Height; y++)
		{
			for (int x = 0, pixel = y * size.Width; x < size.Width; x++, pixel++)
			{
				byte value = gray[pixel];
				Color color = Color.FromArgb(value, value, value);
				bitmap.SetPixel(x, y, color);
			}
		}
		return bitmap;
	}

	#endregion
}

internal sealed class MotionSample
{
	private readonly float gradient;
	private readonly float averageGradient;
	private readonly int hits;
	private readonly int samples;

	public MotionSample(float gradient, float averageGradient, int hits, int samples)
	{
		this.gradient = gradient;
		this.averageGradient = averageGradient;
		this.hits = hits;
		this.samples = samples;
	}

	public float Gradient
	{
		get
		{
			return gradient;
		}
	}

	public float AverageGradient
	{
		get
		{
			return averageGradient;
		}
	}

	public int Hits
	{
		get
		{
			return hits;
		}
	}

	public int Samples
	{
		get
		{
			return samples;
		}
	}

	public float HitRatio
	{
		get
		{
			// With zero samples the float division gives NaN for zero hits and infinity otherwise,
			// without throwing.
			return (float)Hits / (float)Samples;
		}
	}
}
