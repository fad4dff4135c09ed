/*
 * Helpers for per-channel logging, picking sizes by image width, stamping text onto bitmaps, and
 * downsampling a matrix by taking every second row. The drawing helper shares static brushes and
 * fonts and serializes its use of them with one lock; the downsampler resizes the target matrix
 * only when its size differs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Diagnostics.Logs;
using Dalledor.Imaging;
using Dalledor.Video;

namespace Recar2.Core {
  internal static class Utils {

    /// <summary>
    /// Uses the invariant culture so the name stays the same under any locale, e.g. channel 3 gives
    /// "channel3".
    /// </summary>
    public static string GetLogNameForChannel(int channelId) {
      return string.Format(CultureInfo.InvariantCulture, "channel{0}", channelId);
    }

    public static ILog GetLogForChannel(int channelId) {
      return LogManager.GetLog(GetLogNameForChannel(channelId));
    }

    public static bool VideoRecordPrior { get; set; }

    public static bool ShowDateWithCam { get; set; }

    /// <summary>
    /// Widths of exactly 1000 already get the larger value here, while AddMetaDataToImage switches
    /// fonts only above 1000.
    /// </summary>
    public static double GetSimSizeOnImage(int imgWidth) {
      return imgWidth >= 1000 ? 20 : 7.9;
    }

    public static int GetHeight(int imgWidth) {
      return imgWidth >= 1000 ? 50 : 20;
    }

    private static readonly Brush Brush = new SolidBrush(Color.FromArgb(110, Color.LightGray));
    private static readonly Brush BrushText = new SolidBrush(Color.FromArgb(140, Color.Black));
    private static readonly Font DefFont = new Font("Arial", 15, FontStyle.Bold, GraphicsUnit.Pixel);
    private static readonly Font DefFontBig = new Font("Arial", 40, FontStyle.Bold, GraphicsUnit.Pixel);
    private static readonly object LockerAddMetaDataToImage = new object();

    /// <summary>
    /// Fills the whole bitmap with translucent gray and draws the text at its top-left corner. The
    /// font is chosen from imgWidthReal, not from the bitmap's own width.
    /// </summary>
    public static void AddMetaDataToImage(Bitmap im, string data, int imgWidthReal) {
      if (im.PixelFormat != PixelFormat.Format24bppRgb && im.PixelFormat != PixelFormat.Format32bppArgb) {
        throw new ArgumentException("Формат изображения должен быть Format24bppRgb или Format32bppArgb.", "im");
      }

      lock (LockerAddMetaDataToImage) {
        Font font = DefFont;
        if (imgWidthReal > 1000) {
          font = DefFontBig;
        }
        using (Graphics g = Graphics.FromImage(im)) {
          g.FillRectangle(Brush, 0, 0, im.Width, im.Height);
          g.DrawString(data, font, BrushText, 0, 0);
        }
      }
    }

    public static void DownsampleMatrix<T>(BaseMatrix<T> matrix, BaseMatrix<T> resizeMatrix, bool keepAspectRatio = true, FrameField displayedField = FrameField.Top) where T: struct {
      Verify.Argument.IsNotNull(matrix, "matrix");
      Verify.Argument.IsNotNull(resizeMatrix, "resizeMatrix");

      int inBegin = 0;
      // Adding this to the row skip lets odd widths land on the start of the row after next.
      var oddCol = matrix.Width % 2;
      int width = keepAspectRatio ? matrix.Width / 2 : matrix.Width;
      int height = matrix.Height / 2;

      // Top reads rows 1, 3, 5…; Bottom reads rows 0, 2, 4…, so an odd height gives one extra row.
      if (displayedField == FrameField.Top) {
        inBegin += matrix.Width;
      } else if (displayedField == FrameField.Bottom) {
        if (matrix.Height % 2 != 0) {
          height++;
        }
      } else {
        // Any other field resizes the target to 0×0 and copies nothing.
        width = 0;
        height = 0;
      }

      if (resizeMatrix.Width != width || resizeMatrix.Height != height) {
        resizeMatrix.Resize(width, height);
      }

      if (displayedField != FrameField.None) {
        T[] sourceData = matrix.Data;
        T[] resizeData = resizeMatrix.Data;

        int outputPosition = 0;
        int outputEndPosition = outputPosition + width * height;
        if (keepAspectRatio) {
          while (outputPosition != outputEndPosition) {
            int lineOutputPosition = outputPosition;
            int lineOutputEndPosition = lineOutputPosition + width;
            while (lineOutputPosition != lineOutputEndPosition) {
              resizeData[lineOutputPosition++] = sourceData[inBegin];
              inBegin += 2;
            }
            outputPosition += width;
            // Width 5, Top: reads indices 5 and 7, reaching 9, then 9 + 5 + 1 = 15, the start of
            // row 3.
            inBegin += matrix.Width + oddCol;
          }
        } else {
          while (outputPosition != outputEndPosition) {
            int lineOutputPosition = outputPosition;
            int lineOutputEndPosition = lineOutputPosition + width;
            while (lineOutputPosition != lineOutputEndPosition) {
              resizeData[lineOutputPosition++] = sourceData[inBegin++];
            }
            outputPosition += width;
            // Each output row copies a full source row, then skips the following row.
            inBegin += matrix.Width;
          }
        }
      }
    }
  }
}
