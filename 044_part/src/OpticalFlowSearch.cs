/*
 * Block-matching flow search: for each sample point, a small patch of the current frame is
 * compared against shifted patches of the previous frame, and the shift with the lowest
 * colour-difference score becomes that point's flow vector. Points whose patch matches the known
 * background in colour are given zero flow without searching. Candidate shifts come from
 * BuildSpiralOffsets, which orders them ring by ring outward, so nearer shifts are tried first and
 * the search can stop at the first good enough match. The x and y components are median filtered
 * across all points before being returned. Frames are read as three bytes per pixel, with rows of
 * exactly Width pixels.
 */
using System;
using System.Drawing;
using System.IO;
using Gardalor;
using Gardalor.Analysis;

public static class OpticalFlowSearch
{

    /// <summary>
    /// Points are normalized (0..1) positions; the returned array has one vector per point, in the
    /// same order.
    /// </summary>
    public static FlowVector[] FindFlowVectors(ImageData I_current, ImageData I_previous, System.Windows.Point[] points, int num_points, BackgroundImage background, double background_threshold)
    {
        int points_count = points.Length;

        // The patch compared per point, and the search reach, with shifts up to ±16 on each axis.
        Size patch = new Size { Width = 4, Height = 4 };
        Size strip = new Size { Width = 16, Height = 16 };
        Size k = new Size { Width = 4, Height = 4 };

        Size kShape = new Size
        {
            Width = (I_current.Width - patch.Width + k.Width) / k.Width,
            Height = (I_current.Height - patch.Height + k.Height) / k.Height
        };

        SearchPattern ishift = BuildSpiralOffsets(strip);

        // Largest top-left X and Y at which a patch may start and still lie inside the image.
        int height_point = I_current.Width - patch.Width;
        int width_point = I_current.Height - patch.Height;
        int width = I_current.Width;

        int patch_width = patch.Width;
        int patch_height = patch.Height;
        int patch_size = patch_width * patch_height;

        // Thresholds on the MinAbsolute score: with a 4x4 patch, a4 is 32, below which a match is
        // accepted at once, and a16 is 2048, above which the best match counts as no match.
        int a4 = patch_size * 2;
        int a16 = patch_size * 128;

        var flows = new FlowVector[points_count];

        Point[] offsets = CalculateOffsets(points, new Size(I_current.Width, I_current.Height));
        int pointsCount = offsets.Length;

        var dx = new double[pointsCount];
        var dy = new double[pointsCount];
        for (int i = 0; i < offsets.Length; i++)
        {
            Point offset_point = offsets[i];
            int startX = offset_point.X;
            int startY = offset_point.Y;
            var dirs = new Point(0, 0);
            int hinit = 0;
            int winit = 0;

            int stopX = startX + dirs.X;
            int stopY = startY + dirs.Y;
            float step_min = int.MaxValue;
            Point startPoint = new Point { X = startX, Y = startY };
            Point stopPoint = new Point { X = stopX, Y = stopY };
            // Returns -1 when no background is available, so only a real colour difference below
            // the threshold skips the point.
            double hhh = BackgroundValue(I_current, background, startPoint, patch, background_threshold);

            if (hhh < background_threshold && hhh >= 0)
            {
                dx[i] = 0;
                dy[i] = 0;
                continue;
            }

            // The zero shift is scored first; if the bounds check fails, step_min stays at
            // int.MaxValue and the search always runs.
            if (stopX >= 0 && stopX <= height_point &&
                stopY >= 0 && stopY <= width_point)
                step_min = MinAbsolute(I_current, I_previous, startPoint, stopPoint, patch);

            int hind = 1;
            int hmin = hinit;
            int wmin = winit;
            // Searches only when the unshifted patch is not already a good match.
            if (step_min > a4)
            {
                for (int section = 0; section < ishift.Count; section++)
                {
                    int h_new = hinit + ishift.Data[section].X;
                    int w_new = winit + ishift.Data[section].Y;

                    stopX = startX + h_new;
                    stopY = startY + w_new;
                    stopPoint.X = stopX;
                    stopPoint.Y = stopY;

                    if (stopX >= 0 && stopX <= height_point &&
                        stopY >= 0 && stopY <= width_point)
                    {
                        int step_sh = MinAbsolute(I_current, I_previous, startPoint, stopPoint, patch);

                        // The first shift scoring under a4 wins and ends the search, so nearer
                        // rings take priority.
                        if (step_sh < a4)
                        {
                            step_min = step_sh;
                            hmin = h_new;
                            wmin = w_new;
                            hind = 1;
                            break;
                        }

                        if (step_sh < step_min)
                        {
                            step_min = step_sh;
                            hmin = h_new;
                            wmin = w_new;
                            hind = 1;
                        }
                        else if (step_sh == step_min)
                        {
                            // Equal scores are summed and counted so the final vector is their
                            // average, e.g. a tie between (2,0) and (0,2) gives (1,1).
                            hmin += h_new;
                            wmin += w_new;
                            hind++;
                        }
                    }
                }

                // If the best score is still above a16, fall back to the zero shift.
                if (step_min > a16)
                {
                    hmin = hinit;
                    wmin = winit;
                    hind = 1;
                }
            }

            // Average of the tied shifts; hind is 1 unless ties were found.
            dx[i] = (double)hmin / hind;
            dy[i] = (double)wmin / hind;
        }

        // Each component is passed through ArrayOps.FilterMedian across the point sequence before
        // being packed into vectors.
        dx = ArrayOps.FilterMedian(dx);
        dy = ArrayOps.FilterMedian(dy);
        for (int contIndex = 0; contIndex < offsets.Length; contIndex++)
        {
            flows[contIndex] = new FlowVector { X = dx[contIndex], Y = dy[contIndex] };
        }
        return flows;
    }

  /// <summary>
  /// Colour difference between the patch in the current frame and the flagged background pixels
  /// under it. Each pixel position is scaled into background coordinates, so the background may
  /// differ in size from the frame. Averages are taken per channel, converted to HSL with the third
  /// byte passed as the first component, and compared with ColorDifference. Returns -1 when there
  /// is no background or no pixel in the patch is flagged; pixels past the end of the data are
  /// skipped.
  /// </summary>
  private static double BackgroundValue(ImageData I_current, BackgroundImage backgrounds, Point offset, Size strip, double background_threshold)
    {
        double background_value = 0;

        if (backgrounds == null)
            return -1;
        int I_curWidth = I_current.Width;
        int bkgrWidth = backgrounds.Background.Width;
        int counter_1 = 0;

        int counter_2 = 0;

        double I_avg_B1 = 0; 
        double I_avg_B2 = 0; 
        double I_avg_B3 = 0;
        double I_avg_R1 = 0; 
        double I_avg_R2 = 0; 
        double I_avg_R3 = 0;
        int I_curDataLength = I_current.Data.Length;
        int bkgr_DataLength = backgrounds.Background.Data.Length;
        int bkgrIsBkgrLength = backgrounds.IsBackground.Length;
        for (int post_y = offset.Y; post_y < offset.Y + strip.Height; post_y++)
        {
            for (int post_x = offset.X; post_x < offset.X + strip.Width; post_x++)
            {
                int curIndex = post_y * I_curWidth + post_x;
                if (curIndex * 3 + 2 >= I_curDataLength)
                {
                    continue;
                }
                I_avg_B1 += I_current.Data[curIndex * 3];
                I_avg_B2 += I_current.Data[curIndex * 3 + 1];
                I_avg_B3 += I_current.Data[curIndex * 3 + 2];
                counter_1++;
                // Example: with a 640-wide frame and a 320-wide background, x 101 maps to 50.
                int xind = (int)((double)(bkgrWidth * post_x) / I_curWidth);
                int yind = (int)((double)(backgrounds.Background.Height * post_y) / I_current.Height);
                int bkgrIndex = yind * bkgrWidth + xind;
                if (bkgrIndex < bkgrIsBkgrLength && backgrounds.IsBackground[bkgrIndex] &&
                    bkgrIndex * 3 + 2 < bkgr_DataLength)
                {
                        I_avg_R1 += backgrounds.Background.Data[bkgrIndex * 3];
                        I_avg_R2 += backgrounds.Background.Data[bkgrIndex * 3 + 1];
                        I_avg_R3 += backgrounds.Background.Data[bkgrIndex * 3 + 2];
                        counter_2++;
                }
            }
        }

        if (counter_2 > 0)
        {
            I_avg_B1 /= counter_1;
            I_avg_B2 /= counter_1;
            I_avg_B3 /= counter_1;

            I_avg_R1 /= counter_2;
            I_avg_R2 /= counter_2;
            I_avg_R3 /= counter_2;

            double h1 = 0;
            double s1 = 0;
            double l1 = 0;
            double h2 = 0;
            double s2 = 0;
            double l2 = 0;

            ColorMath.ConvertRGBtoHSL(I_avg_B3, I_avg_B2, I_avg_B1, ref h1, ref s1, ref l1);
            ColorMath.ConvertRGBtoHSL(I_avg_R3, I_avg_R2, I_avg_R1, ref h2, ref s2, ref l2);

            background_value = ColorMath.ColorDifference(h1, s1, l1, h2, s2, l2);
        }
        else
            background_value = -1;
        return background_value;
    }

    /// <summary>
    /// Scales normalized points to pixel coordinates, truncating toward zero; e.g. (0.5, 0.25) on
    /// 640x480 gives (320, 120).
    /// </summary>
    static Point[] CalculateOffsets(System.Windows.Point[] points, System.Drawing.Size size)
    {
        int points_count = points.Length;
        var res = new Point[points_count];
        int width = size.Width;
        int height = size.Height;
        for (int i = 0; i < points_count; i++)
        {
            res[i] = new Point((int)(points[i].X * width), (int)(points[i].Y * height));
        }
        return res;
    }

  

    /// <summary>
    /// Draws each flow as a white line from its point, with components truncated to whole pixels.
    /// </summary>
    static void DrawVectors(Bitmap bitmap, double[] dx, double[] dy, Point[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            Point point = points[i];
            Point endPoint = new Point { X = point.X + (int)dx[i], Y = point.Y + (int)dy[i] };
            Drawing(bitmap, point, endPoint);
        }
    }

    static void Drawing(Bitmap bitmap, Point startPoint, Point endPoint)
    {
        var pen = new Pen(Color.White, 2);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.DrawLine(pen,
                startPoint.X, startPoint.Y,
                endPoint.X, endPoint.Y);
        }
    }

    /// <summary>
    /// Writes one line per point as x; y; dx; dy. The dx and dy arrays must be at least as long as
    /// points.
    /// </summary>
    static void SaveToFile(Point[] points, double[] dx, double[] dy, string file)
    {
        var streamWriter = new StreamWriter(file);
        for (int i = 0; i < points.Length; i++)
        {
            streamWriter.WriteLine(
                Convert.ToString(points[i].X) + "; " + Convert.ToString(points[i].Y) + "; " + Convert.ToString(dx[i]) + "; " + Convert.ToString(dy[i]));
        }
        streamWriter.Close();
    }

    /// <summary>
    /// Builds the search shifts ordered by distance: step r adds the square border at Chebyshev
    /// distance r+1, walked right along the top, down, left and back up, giving 8(r+1) points. For
    /// r = 0 the order is (0,-1), (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1). The zero
    /// shift is not included. A 16x16 strip yields 1088 shifts in a 1089-slot array, and Count
    /// holds the number filled.
    /// </summary>
    public static SearchPattern BuildSpiralOffsets(Size strip)
    {
        int size = Math.Min(strip.Width, strip.Height);
        Point[] data = new Point[(2 * strip.Width + 1) * (2 * strip.Height + 1)];
        int index = 0;
        int r = 0;

        while (r < size)
        {
            int x = -r - 1;
            int y = x;
            for (int i = -r; i <= r + 1; i++, index++)
            {
                data[index].X = ++x;
                data[index].Y = y;
            }
            for (int i = -r; i <= r + 1; i++, index++)
            {
                data[index].X = x;
                data[index].Y = ++y;
            }
            for (int i = -r; i <= r + 1; i++, index++)
            {
                data[index].X = --x;
                data[index].Y = y;
            }
            for (int i = -r; i <= r + 1; i++, index++)
            {
                data[index].X = x;
                data[index].Y = --y;
            }
            r++;
        }

        // For non-square strips, the longer axis is extended with full rows or columns on both
        // sides, each spanning the shorter axis from -size to +size.
        if (strip.Width < strip.Height)
        {
            int l = -size;
            while (r < strip.Height)
            {
                int b = -(r + 1);
                int a = l;
                for (int i = -strip.Width; i <= strip.Width; i++, index++, a++)
                {
                    data[index].X = a;
                    data[index].Y = b;
                }
                a = l;
                b = -b;
                for (int i = -strip.Width; i <= strip.Width; i++, index++, a++)
                {
                    data[index].X = a;
                    data[index].Y = b;
                }
                r++;
            }
        }
        else if (strip.Width > strip.Height)
        {
            int l = -size;
            while (r < strip.Width)
            {
                int b = -(r + 1);
                int a = l;
                for (int i = -strip.Height; i <= strip.Height; i++, index++, a++)
                {
                    data[index].X = b;
                    data[index].Y = a;
                }
                a = l;
                b = -b;
                for (int i = -strip.Height; i <= strip.Height; i++, index++, a++)
                {
                    data[index].X = b;
                    data[index].Y = a;
                }
                r++;
            }
        }

        var result = new SearchPattern { Data = data, Count = index };
        return result;
    }

    /// <summary>
    /// Sum of absolute differences of one byte per pixel between the patch at startPoint in current
    /// and the patch at stopPoint in previous. Indices are not bounds checked, so both patches must
    /// lie inside the arrays.
    /// </summary>
    static int AbsoluteDistance(byte[] current, byte[] previous, Point startPoint, Point stopPoint, Size strip, int widht)
    {
        int result = 0;
        for (int y = 0; y < strip.Height; y++)
        {
            for (int x = 0; x < strip.Width; x++)
            {
                int startIndex = startPoint.X + x + (startPoint.Y + y) * widht;
                int stopIndex = stopPoint.X + x + (stopPoint.Y + y) * widht;
                result += Math.Abs(current[startIndex] - previous[stopIndex]);
            }
        }
        return result;
    }

    /// <summary>
    /// Score for one candidate shift: for each pixel the three channel differences are averaged,
    /// the results are summed, and the total is divided by 3 again. Pixels whose bytes fall past
    /// the end of the current frame's data are left out. Example: a 4x4 patch with every channel
    /// differing by 6 gives 16 × 6 = 96, then 32.
    /// </summary>
    static int MinAbsolute(ImageData I_current, ImageData I_previous, Point startPoint, Point stopPoint, Size strip)
    {
        int width = I_current.Width;
        int result = 0;
        int startIndex, stopIndex;
        int cnt = 0;
        int dataLength = I_current.Data.Length;
        for (int y = 0; y < strip.Height; y++)
        {
            for (int x = 0; x < strip.Width; x++)
            {
                startIndex = ((startPoint.Y + y) * width + startPoint.X + x) * 3;
                stopIndex = ((stopPoint.Y + y) * width + stopPoint.X + x) * 3;
                if (startIndex + 2 < dataLength && stopIndex + 2 < dataLength)
                {

                    result += (Math.Abs(I_previous.Data[stopIndex] - I_current.Data[startIndex]) +
                               Math.Abs(I_previous.Data[stopIndex + 1] - I_current.Data[startIndex + 1]) +
                               Math.Abs(I_previous.Data[stopIndex + 2] - I_current.Data[startIndex + 2])) / 3;
                    cnt++;
                }
            }
        }
        result /= 3;
        return result;
    }

    /// <summary>
    /// Shift list from BuildSpiralOffsets; only the first Count entries of Data are set.
    /// </summary>
    public struct SearchPattern
    {
        public Point[] Data;
        public int Count;
    }
}
