/*
 * Finds connected blobs in a row-major width-by-height mask and returns their bounding boxes as
 * fractions of the image size. DetectBlobs fixes the order: lone pixels are cleared, each
 * remaining pixel grows into a square on a grid padded by 20 cells per side, grown regions are
 * numbered by flood fill, and each region is measured from the original pixels before boxes
 * outside the requested area are dropped. The caller's mask is changed in place and ends up
 * holding region labels.
 */
using BlobBounds = GradientSample;
using Gardalor;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;


public static class BlobDetector {
    /// <summary>
    /// Any mask value above zero counts as set; mask must hold width*height values.
    /// </summary>
    public static List<BlobBounds> DetectBlobs(int[] mask, int width, int height, double minSide, double maxSide) {
        BlobDetector.SizeFilter filter = new BlobDetector.SizeFilter();
        filter.MinSide = minSide;
        filter.MaxSide = maxSide;
        RemoveIsolatedPixels(mask, width, height);
        int paddedWidth;
        int paddedHeight;
        // The margin 20 must match the one given to ComputeBoundingBoxes, which reads each pixel's
        // label at (x+20, y+20). Set pixels up to 40 cells apart along a row or column merge into
        // one region: squares from x=0 and x=40 touch, those from x=0 and x=41 leave a gap.
        int[] labels = BuildDilatedMask(mask, width, height, 20, out paddedWidth, out paddedHeight);
        // Labels run from 1 to count, and no padded cell is left at -1 afterwards.
        int count = LabelRegions(ref labels, paddedWidth, paddedHeight);
        return ComputeBoundingBoxes(mask, labels, count, paddedWidth, width, height, 20).Where(filter.IsInSizeRange).ToList();
    }

    sealed class SizeFilter {
        public double MinSide;
        public double MaxSide;

        /// <summary>
        /// Compares the box area, extent X times extent Y in relative units, with the squared
        /// limits, both inclusive. A 0.1 by 0.2 box has area 0.02 and passes MinSide 0.1 (0.01) and
        /// MaxSide 0.5 (0.25); a single-pixel box has area 0 and passes only when MinSide is 0.
        /// </summary>
        internal bool IsInSizeRange(BlobBounds box) => (box.Offset.X * box.Offset.Y) >= (MinSide * MinSide) && (box.Offset.X * box.Offset.Y) <= (MaxSide * MaxSide);
    }

    /// <summary>
    /// Each set pixel at (x, y) marks with -1 the 2*margin square whose top-left padded cell is (x,
    /// y), covering original columns x-margin to x+margin-1 and likewise rows, so it includes the
    /// pixel's own padded cell (x+margin, y+margin). Unmarked cells stay 0, and the farthest write
    /// lands at width+2*margin-2, inside the grid.
    /// </summary>
    private static int[] BuildDilatedMask(int[] mask, int width, int height, int margin, out int paddedWidth, out int paddedHeight) {
        int[] dilated = new int[(width + 2 * margin) * (height + 2 * margin)];
        paddedWidth = width + 2 * margin;
        paddedHeight = height + 2 * margin;
        int index = 0;

        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                if (mask[index] > 0) {
                    for (int row = y; row < y + margin * 2; row++) {
                        for (int col = x; col < x + margin * 2; col++) {
                            int target = (row * paddedWidth) + col;
                            dilated[target] = -1;
                        }
                    }
                }
                index++;
            }
        }
        return dilated;
    }

    /// <summary>
    /// Each cell still at -1 in the row-by-row scan starts the next 1-based label, and FloodFill
    /// spreads it over the whole 4-connected region, so later cells of that region are no longer
    /// negative when reached.
    /// </summary>
    private static int LabelRegions(ref int[] labels, int width, int height) {
        int count = 0;
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                int index = (y * width) + x;
                if (labels[index] < 0) {
                    count++;
                    FloodFill(labels, width, height, x, y, count);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Box label-1 keeps the relative top-left corner in Gradient and the relative extent in
    /// Offset, so its right edge is Gradient.X + Offset.X; extents run between pixel positions, not
    /// across whole pixels.
    /// </summary>
    private static IEnumerable<BlobBounds> ComputeBoundingBoxes(IList<int> mask, IReadOnlyList<int> labels, int count, int paddedWidth, int width, int height, int margin) {
        List<BlobBounds> boxes = new List<BlobBounds>();
        for (int n = 0; n < count; n++) {
            BlobBounds box = new BlobBounds();
            // (-1, -1) marks a box no pixel has reached yet, since real relative positions are
            // never negative.
            box.Gradient = new FloatPoint() { X = -1.0f, Y = -1.0f };
            boxes.Add(box);
        }

        int index = 0;
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                int paddedX = x + margin;
                // This cell lies inside the pixel's own dilation square, so its label is at least
                // 1 and label-1 is a valid box index. The caller's mask value is then replaced by
                // that label.
                int paddedIndex = ((y + margin) * paddedWidth) + paddedX;
                if (mask[index] > 0) {
                    mask[index] = labels[paddedIndex];
                    int label = labels[paddedIndex] - 1;
                    double relX = (double)x / (double)width;
                    double relY = (double)y / (double)height;
                    BlobBounds current = boxes[label];
                    // The region's first pixel starts its box here with zero extent.
                    if (current.Gradient.X < 0 && current.Gradient.Y < 0) {
                        boxes[label] = new BlobBounds()
                        {
                            Gradient = new FloatPoint()
                            {
                                X = (float)relX,
                                Y = (float)relY
                            },
                            Offset = new SingleVector()
                            {
                                X = 0.0f,
                                Y = 0.0f
                            }
                        };
                        current = boxes[label];
                    }

                    // Moving the left edge keeps the right edge fixed: a box at X 0.3 with extent
                    // 0 meeting relX 0.1 becomes X 0.1 with extent (0 + 0.3) - 0.1 = 0.2.
                    if (relX < current.Gradient.X) {
                        boxes[label] = new BlobBounds()
                        {
                            Gradient = new FloatPoint()
                            {
                                X = (float)relX,
                                Y = current.Gradient.Y
                            },
                            Offset = new SingleVector()
                            {
                                X =
                                    (float)((current.Offset.X + current.Gradient.X) - relX),
                                Y = current.Offset.Y
                            }
                        };
                        current = boxes[label];
                    }
                    // A pixel past the right edge stretches the extent so the right edge lands on
                    // relX; rows use the same two rules below.
                    if (relX > current.Offset.X + current.Gradient.X) {
                        boxes[label] = new BlobBounds()
                        {
                            Gradient = new FloatPoint()
                            {
                                X = current.Gradient.X,
                                Y = current.Gradient.Y
                            },
                            Offset = new SingleVector()
                            {
                                X =
                                    (float)(relX - current.Gradient.X),
                                Y = current.Offset.Y
                            }
                        };
                        current = boxes[label];
                    }
                    if (relY < current.Gradient.Y) {
                        boxes[label] = new BlobBounds()
                        {
                            Gradient = new FloatPoint()
                            {
                                X = current.Gradient.X,
                                Y = (float)relY
                            },
                            Offset = new SingleVector()
                            {
                                X =
                                    current.Offset.X,
                                Y = (float)((
                                    current.Offset.Y + current.Gradient.Y) - relY)
                            }
                        };
                        current = boxes[label];
                    }
                    if (relY > current.Offset.Y + current.Gradient.Y) {
                        boxes[label] = new BlobBounds()
                        {
                            Gradient = new FloatPoint()
                            {
                                X = current.Gradient.X,
                                Y = current.Gradient.Y
                            },
                            Offset = new SingleVector()
                            {
                                X =
                                    current.Offset.X,
                                Y = (float)(relY - current.Gradient.Y)
                            }
                        };
                    }
                }
                index++;
            }
        }

        return boxes;
    }

    /// <summary>
    /// Every set pixel adds 0.04 to a 4-by-4 block of a grid padded by 4, and the value read at
    /// padded cell (x+2, y+2) sums the pixels in columns x-1 to x+2 and rows y-1 to y+2, so it is
    /// 0.04 times their count.
    /// </summary>
    private static void RemoveIsolatedPixels(IList<int> mask, int width, int height) {
        double[] density = new double[(width + 4) * (height + 4)];
        int paddedWidth = width + 4;
        int index = 0;
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                if (mask[index] > 0) {
                    for (int row = y; row < y + 4; row++) {
                        for (int col = x; col < x + 4; col++) {
                            int target = (row * paddedWidth) + col;
                            density[target] += 0.04;
                        }
                    }
                }
                index++;
            }
        }

        index = 0;
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                int centerX = x + 2;
                int center = ((y + 2) * paddedWidth) + centerX;
                // A lone pixel sums to exactly 0.04 and is cleared, while one neighbour in the
                // window gives 0.08 and keeps it. All sums are done before clearing starts, so
                // clearing does not cascade.
                if (density[center] <= 0.04) {
                    mask[index] = 0;
                }
                index++;
            }
        }
    }

    /// <summary>
    /// Breadth-first fill over 4-connected cells with the list as queue. Cells are labelled when
    /// enqueued, so each enters the queue at most once; coordinates are held as short, so padded
    /// dimensions must fit in that range.
    /// </summary>
    private static void FloodFill(IList<int> labels, int width, int height, int startX, int startY, int label) {
        List<ShortPoint> queue = new List<ShortPoint>();
        {
            ShortPoint point;
            point = default(ShortPoint);
            point.X = (short)startX;
            point.Y = (short)startY;
            queue.Add(point);
        }

        // The start cell is labelled here because TryMark accepts only cells still at -1.
        labels[(startY * width) + startX] = label;
        while (queue.Count > 0) {
            ShortPoint current = queue[0];
            ShortPoint point;
            point = default(ShortPoint);
            point.X = current.X;
            point.Y = (short)(current.Y - 1);
            ShortPoint up = point;
            if (TryMark(labels, width, height, up.X, up.Y, label)) {
                queue.Add(up);
            }

            point = default(ShortPoint);
            point.X = (short)(current.X + 1);
            point.Y = current.Y;
            ShortPoint right = point;
            if (TryMark(labels, width, height, right.X, right.Y, label)) {
                queue.Add(right);
            }

            point = default(ShortPoint);
            point.X = current.X;
            point.Y = (short)(current.Y + 1);
            ShortPoint down = point;
            if (TryMark(labels, width, height, down.X, down.Y, label)) {
                queue.Add(down);
            }

            point = default(ShortPoint);
            point.X = (short)(current.X - 1);
            point.Y = current.Y;
            ShortPoint left = point;
            if (TryMark(labels, width, height, left.X, left.Y, label)) {
                queue.Add(left);
            }

            queue.RemoveAt(0);
        }

    }

    /// <summary>
    /// Rejects cells outside the grid and cells at 0 or already labelled; otherwise labels the cell
    /// and reports it for queuing.
    /// </summary>
    private static bool TryMark(IList<int> labels, int width, int height, int x, int y, int label) {
        if (x < 0 || y < 0 || x >= width || y >= height) { return false; }

        int index = (y * width) + x;
        if (labels[index] != -1) { return false; }

        labels[index] = label;
        return true;
    }

    /// <summary>
    /// Pixels with a label above zero turn red and each box, scaled from relative units by the
    /// image size, is outlined; labels is indexed with the image width, so it must share the image
    /// layout.
    /// </summary>
    public static void SaveDebugImage(ImageData image, int[] labels, List<BlobBounds> boxes, long frameNumber) {
        int width = image.Width;
        int height = image.Height;
        Bitmap bitmap = BitmapFactory.CreateBitmap(width, height, image.Data);
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {
                int index = (y * width) + x;
                if (labels[index] > 0) {
                    bitmap.SetPixel(x, y, Color.Red);
                }
            }
        }

        Graphics graphics = Graphics.FromImage(bitmap);
        foreach (BlobBounds box in boxes) {
            graphics.DrawRectangle(new Pen(Color.BlueViolet),
                new Rectangle(
                  (int)(box.Gradient.X * width),
                  (int)(box.Gradient.Y * height),
                  (int)(box.Offset.X * width),
                  (int)(box.Offset.Y * height)));
        }

        // The name holds the frame number padded to five digits, so frame 42 gives 00042fr.png.
        bitmap.Save(string.Format(@"c:\temp\1\{0:D5}fr.png", frameNumber));
    }
}
