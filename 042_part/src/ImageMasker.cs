/*
 * Post-processes the output of a grid-and-anchor object detector and provides the helpers around
 * it. ImageMasker crops a frame to a polygon's bounding rectangle and blacks out pixels outside
 * the polygon, caching the pixel mask on the shape. DetectionPostProcessor turns the 4-D
 * prediction tensor into boxes given as fractions of the model input, drops weak scores,
 * suppresses overlaps per class and maps boxes back to fractions of the original frame.
 * DetectionLogger renders boxes and a status line into a PNG and reads a debug flag file, while
 * ModelDecryptor derives an AES key and IV from chained SHA-256 hashes and decrypts a stream into
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Gardalor;
using QueueCounter.Common;

internal sealed class ImageMasker
{
    /// <summary>
    /// Polygon points and the bounding rectangle are fractions of the image size, so they are
    /// scaled by the pixel dimensions; for a 640-wide image, a Left of 0.25 becomes column 160. The
    /// points are copied so that rebasing them does not change the shape's stored points.
    /// </summary>
    public static ImageData CropToRegion(ImageData img, PolygonMaskRegion shape)
    {
        var imgWidth = img.Width;
        var imgHeight = img.Height;
        var poligonPts = shape.PolygonPoints.Length;
        var polygonPoints = new System.Windows.Point[poligonPts];
        Array.Copy(shape.PolygonPoints, polygonPoints, poligonPts);

        // Получаем прямоугольник вокруг фигуры
        var boundingRect = shape.BoundingRect;

        // Отрезка этот прямоугольник
        var imgleft = (int)(boundingRect.Left * imgWidth);
        var imgtop = (int)(boundingRect.Top * imgHeight);
        var imgwidth = (int)(boundingRect.Width * imgWidth);
        var imgheight = (int)(boundingRect.Height * imgHeight);
        System.Drawing.Rectangle imgCropMask = new System.Drawing.Rectangle(imgleft, imgtop, imgwidth, imgheight);
        var imgCrop = CropImage(img, imgCropMask);

        // Пересчитываем координаты полигона относительно обрезанного изображения
        for (int i = 0; i < polygonPoints.Length; i++)
        {
            var x = polygonPoints[i].X * imgWidth - imgCropMask.Left;
            var y = polygonPoints[i].Y * imgHeight - imgCropMask.Top;
            var poit = new System.Windows.Point((int)x, (int)y);
            polygonPoints[i] = poit;
        }


        // The mask is built on the first call and then reused. Because it is indexed by the crop's
        // width and height, every later image must produce a crop of the same size.
        if (shape.PixelMask == null) shape.PixelMask = BuildPolygonMask(polygonPoints, imgCrop.Width, imgCrop.Height);

        ApplyMask(imgCrop, shape.PixelMask);

        return imgCrop;
    }

    /// <summary>
    /// Row-major mask with index y * Width + x. A pixel is true when its integer coordinate lies
    /// inside the polygon according to GeometryHelper.
    /// </summary>
    static bool[] BuildPolygonMask(IReadOnlyList<System.Windows.Point> polygon, Int32 Width, Int32 Height)
    {
        var arr1 = new bool[Width * Height];
        for (var y = 0; y < Height; y++)
        {
            for (int id = Width * y, x = 0; x < Width; x++, ++id)
            {
                var p = new System.Windows.Point(x, y);
                var geo = GeometryHelper.IsPointInPolygon(p, polygon);
                if (geo) arr1[id] = true;
                else arr1[id] = false;
            }
        }

        return arr1;
    }

    /// <summary>
    /// Assumes 3 bytes per pixel. Each row starts at Stride * y, so any padding at the end of a row
    /// is skipped, while the mask is indexed by Width rather than Stride. Pixels outside the mask
    /// are set to black.
    /// </summary>
    static void ApplyMask(ImageData img, IReadOnlyList<bool> mask)
    {
        for (int y = 0; y < img.Height; y++)
        {
            var index = img.Stride * y;

            for (int x = 0; x < img.Width; x++)
            {
                if (mask[img.Width * y + x] == false)
                {
                    img.Data[index] = 0;
                    img.Data[index + 1] = 0;
                    img.Data[index + 2] = 0;
                }
                index += 3;
            }
        }
    }

    /// <summary>
    /// The copy is tightly packed with a stride of width * 3. For X=10, Y=5 and a source stride of
    /// 1920, copying starts at 5*1920 + 30 = 9630. The rectangle must lie inside the source,
    /// otherwise Buffer.BlockCopy throws. The timestamp and BitsPerPixel are carried over from the
    /// source image.
    /// </summary>
    static ImageData CropImage(ImageData img, System.Drawing.Rectangle rect)
    {
        var data = img.Data;
        var srcStride = img.Stride;

        var dstW = rect.Width;
        var dstH = rect.Height;

        var dstStride = dstW * 3;
        // calculate offset
        var srcIndex = rect.Y * srcStride + rect.X * 3;
        var dstIndex = 0;

        var dstData = new byte[dstH * dstStride];

        // copy the data line by line
        for (int y = 0; y < dstH; y++)
        {
            Buffer.BlockCopy(data, srcIndex, dstData, dstIndex, dstStride);
            dstIndex += dstStride;
            srcIndex += srcStride;
        }
        return new ImageData(dstW, dstH, dstData, img.Timestamp, img.BitsPerPixel, dstStride);
    }
}

internal static class DetectionPostProcessor
{
    /// <summary>
    /// Boxes are not removed here. For each class k, lower-ranked boxes whose IoU with a
    /// higher-ranked box is at least the threshold get their class-k probability set to zero in
    /// place. For example, with a threshold of 0.4, A at 0.9 and B at 0.7 overlapping with IoU 0.5,
    /// B's class-k score becomes 0. The number of classes is taken from the first box.
    /// </summary>
    public static List<Detection> ApplyClassWiseNms(List<Detection> boxes, float iou_threshold)
    {
        if (boxes.Count <= 0)
        {
            return boxes;
        }

        int count = boxes[0].ClassProbabilities.Length;

        for (int k = 0; k < count; ++k)
        {
            var probs = boxes.Select(box => box.ClassProbabilities[k]).ToList();
            // The ranking is computed once per class, before any zeroing, so the order stays fixed
            // while scores change.
            var sortedIndices = probs.Select((item, index) => new { item, index }).OrderByDescending(an => an.item).Select(at => at.index).ToList();
            for (int i = 0; i < sortedIndices.Count; i++)
            {
                var box_1 = sortedIndices[i];
                // Skips boxes already suppressed, so a suppressed box cannot suppress others.
                if (Math.Abs(boxes[box_1].ClassProbabilities[k]) < Double.Epsilon) continue;
                for (int j = i + 1; j < sortedIndices.Count; ++j)
                {
                    var box_2 = sortedIndices[j];
                    if (IntersectionOverUnion(boxes[box_1], boxes[box_2]) >= iou_threshold) boxes[box_2].ClassProbabilities[k] = 0;
                }
            }
        }

        return boxes;
    }

    /// <summary>
    /// Filters the list in place and returns the same list. A box whose maximum score equals the
    /// threshold is kept.
    /// </summary>
    public static List<Detection> RemoveBoxesBelowScore(List<Detection> boxes, float threshold)
    {
        boxes.RemoveAll(box => box.GetMaxScore() < threshold);
        return boxes;
    }

    /// <summary>
    /// shape gives grid rows, grid columns and anchors per cell. Each prediction holds tx, ty, tw,
    /// th, an objectness logit and then class logits. Cells whose thresholded class scores are all
    /// zero produce no box.
    /// </summary>
    public static List<Detection> DecodeDetections(float[][][][] predictionYolo, long[] shape, float threshold)
    {
        int dim1 = (int)shape[0];
        int dim2 = (int)shape[1];
        int dim3 = (int)shape[2];

        List<Detection> boxes = new List<Detection>();

        for (int ii = 0; ii < dim1; ii++)
        {
            for (int j = 0; j < dim2; ++j)
            {
                for (int k = 0; k < dim3; k++)
                {
                    var pred = predictionYolo[ii][j][k];

                    float objectness = Sigmoid(pred[4]);
                    var probability = pred.Skip(5).Take(pred.Length - 5).ToArray();
                    probability = Softmax(probability);

                    probability = ApplyObjectness(probability, objectness, threshold);

                    if (probability.Sum() <= 0) continue;

                    // Anchors are in grid-cell units, so dividing by the grid size gives a
                    // fraction of the input. Anchor k uses entries 2k and 2k+1.
                    float width =
                        DetectorConstants.ModelSettings.Anchors[2 * k + 0] *
                        (float)Math.Exp(pred[2]) / dim2;
                    float height =
                        DetectorConstants.ModelSettings.Anchors[2 * k + 1] *
                        (float)Math.Exp(pred[3]) / dim1;
                    // On a 13-column grid at column 6 with sigmoid(tx)=0.5, the centre is 6.5/13 =
                    // 0.5; subtracting half the width gives the left edge.
                    float x =
                        (j + Sigmoid(pred[0])) / dim2 - width / 2;
                    float y =
                        (ii + Sigmoid(pred[1])) / dim1 - height / 2;
                    var box = new Detection(x, y, width, height,
                        probability);
                    boxes.Add(box);
                }
            }
        }

        return boxes;
    }

    /// <summary>
    /// Reverses letterboxing, where the frame is scaled so its longer side equals InputSize and
    /// centred with padding. For 640x480, the ratio is 640/416, scaledHeight is 312 and offsetY is
    /// 52, so a box Y of 0.25 maps to (104-52)/312 ≈ 0.167 of the frame height.
    /// </summary>
    public static Detection MapBoxToFrame(Detection box, ChannelFrame inputFrame)
    {
        var imgSourceWidth = inputFrame.Image.Width;
        var imgSourceHeight = inputFrame.Image.Height;
        var longerSize = imgSourceWidth > imgSourceHeight ? imgSourceWidth : imgSourceHeight;
        float ratio = longerSize / (float)DetectorConstants.ModelSettings.InputSize;
        float scaledWidth = imgSourceWidth / ratio;
        float scaledHeight = imgSourceHeight / ratio;
        int offsetX = (int)((DetectorConstants.ModelSettings.InputSize - scaledWidth) / 2);
        int offsetY = (int)((DetectorConstants.ModelSettings.InputSize - scaledHeight) / 2);
        var x = (box.X * DetectorConstants.ModelSettings.InputSize - offsetX) / scaledWidth;
        var y = (box.Y * DetectorConstants.ModelSettings.InputSize - offsetY) / scaledHeight;
        var width = box.Width * (DetectorConstants.ModelSettings.InputSize / scaledWidth);
        var height = box.Height * (DetectorConstants.ModelSettings.InputSize / scaledHeight);
        return new Detection(x, y, width, height, box.ClassProbabilities);
    }

    public static float Sigmoid(float x)
    {
        return 1f / (1f + (float)Math.Exp(-x));
    }

    /// <summary>
    /// Modifies z in place by subtracting the maximum, so the largest element becomes exp(0)=1 and
    /// the sum is never below 1.
    /// </summary>
    public static float[] Softmax(IList<float> z, float t = -100)
    {
        float max = z.Max();
        float min;
        float[] exp;
        float sum;
        // subtract max to avoid numerical overflow
        for (int i = 0; i < z.Count; i++) z[i] -= max;

        min = z.Min();

        // threshold
        if (min < t)
        {
            for (int i = 0; i < z.Count; i++) z[i] = z[i] / min * t;
        }

        // e^x over array
        exp = new float[z.Count];
        for (int i = 0; i < z.Count; i++) exp[i] = (float)Math.Exp(z[i]);

        // return exp(z-max)/sum(exp(z-max))
        sum = exp.Sum();
        for (int i = 0; i < exp.Length; i++) exp[i] = exp[i] / sum;

        return exp;
    }

    /// <summary>
    /// Works in place. A class probability of 0.6 with objectness 0.2 gives 0.12, which survives a
    /// threshold of 0.1.
    /// </summary>
    static float[] ApplyObjectness(float[] prediction, float objectness, float threshold)
    {
        for (int i = 0; i < prediction.Length; i++)
        {
            prediction[i] *= objectness;
            if (prediction[i] < threshold)
                prediction[i] = 0;
        }
        return prediction;
    }

    /// <summary>
    /// Boxes are (X, Y, Width, Height) with the top-left as origin, and overlaps are clamped at
    /// zero. Two 2x2 boxes shifted by 1 in X give an intersection of 2 and a union of 6, so the IoU
    /// is 0.333.
    /// </summary>
    static double IntersectionOverUnion(Detection a, Detection b)
    {
        var minimumX = a.X;
        var maximumX = a.X + a.Width;

        var minimumY = a.Y;
        var maximumY = a.Y + a.Height;

        var minimumXB = b.X;
        var maximumXB = b.X + b.Width;

        var minimumYB = b.Y;
        var maximumYB = b.Y + b.Height;

        var intersectionX = Math.Max(0, Math.Min(maximumX, maximumXB) - Math.Max(minimumX, minimumXB));
        var intersectionY = Math.Max(0, Math.Min(maximumY, maximumYB) - Math.Max(minimumY, minimumYB));
        var area_of_intersection = intersectionX * intersectionY;

        var area_a = a.Width * a.Height;
        var area_b = b.Width * b.Height;
        var area_of_union = area_a + area_b - area_of_intersection;

        var iou = area_of_intersection / area_of_union;

        return iou;
    }
}

internal static class DetectorConstants
{
    /// <summary>
    /// Mutable static fields that are not assigned in this code.
    /// </summary>
    public static string ImageSequenceLocation;
    public static string ModuleFolder;
    public const int RetryCount = 10;
    public const int MaxFrameAgeSeconds = 120;
    public const double NmsIoUThreshold = 0.4d;
    /// <summary>
    /// ReadDebugConfig uses the same file name as a literal.
    /// </summary>
    public const string DebugFlagFile = "QDEBUG";
    public const int MaxDetections = 100;
    public const int StatusIntervalMs = 60000;
    public const double ScoreThreshold = 0.1d;
    /// <summary>
    /// A one-second interval.
    /// </summary>
    public static readonly System.TimeSpan SampleInterval = new TimeSpan(0, 0, 0, 1, 0);

    public static class ModelSettings
    {
        public const float MaxPixelValue = 255f;

        public const int ChannelCount = 3;

        public const string InputTensorName = "input_1";

        public const string InputShapeName = "InputShape";

        public const string AltInputTensorName = "input_001";

        public const string OutputTensorName = "output_node0";

        /// <summary>
        /// Side length of the square model input, also used by MapBoxToFrame to undo letterboxing.
        /// </summary>
        public const int InputSize = 416;

        /// <summary>
        /// Five width/height pairs, so DecodeDetections supports up to five anchors per cell.
        /// </summary>
        public static readonly float[] Anchors = {
            1.19f, 1.12f, 1.88f, 1.83f, 2.65f, 2.6f, 3.73f, 3.82f, 5.2f, 5.17f
                                                                               };
    }
}

internal static class DetectionLogger
{
    /// <summary>
    /// Returns silently when either argument is null. The image is drawn before the debug line is
    /// logged, and logging is skipped when no logger is available. The time is formatted as five
    /// rounded digits, so 42.7 ms prints as 00043.
    /// </summary>
    public static void LogDetections(ChannelFrame frame, IReadOnlyList<Detection> boxes, TimeSpan detectionTime, string outputPath)
    {
        var isValid = frame != null && boxes != null;
        if (isValid == false) return;

        var boxes1 = new List<Detection>(boxes.Select(box => new Detection(box)));

        var debugMsg1 = string.Format("{0} [{1}]: count={2} detect_time={3:00000}ms", frame.ChannelName,
            frame.Image.Timestamp.ToLocalTime().ToLongTimeString(), boxes1.Count, detectionTime.TotalMilliseconds);
        DrawDebugImage(frame, boxes, debugMsg1, outputPath);
        LogProvider.GetLogger()?.LogDebug(debugMsg1);
    }

    /// <summary>
    /// Reads only the first batch element. It writes the first three values of each innermost
    /// vector, truncated to int, with one line per second-level index.
    /// </summary>
    public static string FormatTensor(float[][][][] anc)
    {
        var bucket = anc[0];
        var stringBuilder = new StringBuilder(2941952);
        for (var i = 0; i < bucket.Length; i++)
        {
            for (var j = 0; j < bucket[i].Length; j++)
            {
                var x = (int)bucket[i][j][0];
                var y = (int)bucket[i][j][1];
                var z = (int)bucket[i][j][2];
                stringBuilder.Append($"({x},{y},{z}) ");
            }
            stringBuilder.AppendLine();
        }

        return stringBuilder.ToString();
    }

    private static void DrawDebugImage(ChannelFrame inputFrame,
        IEnumerable<Detection> detectedBounds, string message1, string outputPath)
    {
        using (var img = ImageDataProcessor.ToBitmap(inputFrame.Image))
        using (var graphics = Graphics.FromImage(img))
        using (var pen = new Pen(Color.FromArgb(220, 0, 255, 50), 2))
        using (var font = new Font("Arial", 10))
        using (var textBrush = new SolidBrush(Color.Fuchsia))
        using (var backBrush = new SolidBrush(Color.White))
        {
            var w = inputFrame.Image.Width;
            var h = inputFrame.Image.Height;
            foreach (var box in detectedBounds)
            {
                // Box coordinates are fractions of the frame, so they are scaled by its pixel
                // size. The label at the box's top-left shows the highest class score to two
                // decimals.
                var rect = new Rectangle((int)(box.X * w), (int)(box.Y * h), (int)(box.Width * w), (int)(box.Height * h));
                graphics.DrawRectangle(pen, rect);

                // Draw score labels on image.
                var x2 = (int)(box.X * w);
                var y2 = (int)(box.Y * h);
                graphics.DrawString(box.GetMaxScore().ToString("0.00"), font, textBrush, x2, y2);
            }

            // Draw debug message
            var maxStringWidth = message1.Length * 7;
            var y22 = h - 18 - 1;
            graphics.FillRectangle(backBrush, new Rectangle(0, y22, maxStringWidth, 18));
            graphics.DrawString(message1, font, textBrush, 0, y22);

            Directory.CreateDirectory(outputPath);
            // File names come from the current tick count. The folder is created on every call,
            // and creating a folder that already exists is harmless.
            var filename = Path.Combine(outputPath, $"{DateTime.Now.Ticks}.png");
            img.Save(filename);
        }
    }

    #region SaveImgageSequence
    /// <summary>
    /// The relative path resolves against the current working directory. A missing file gives
    /// (false, empty). An empty file gives (true, null) and creates no folder. Otherwise the first
    /// line is the output folder, which is created.
    /// </summary>
    public static Tuple<bool, string> ReadDebugConfig()
    {
        var debugFileExist = File.Exists("QDEBUG");
        if (!debugFileExist) return new Tuple<bool, string>(false, string.Empty);

        var lines = File.ReadAllLines("QDEBUG");
        var debugPath = lines.Length > 0 ? lines[0] : null;
        if (debugPath != null) Directory.CreateDirectory(debugPath);

        return new Tuple<bool, string>(true, debugPath);
    }
    #endregion

}

internal static class ModelDecryptor
{
    /// <summary>
    /// The key is taken from hash bytes 10 to 25 and the IV from bytes 8 to 23, both within the
    /// 32-byte SHA-256 output.
    /// </summary>
    private static int KeyStartIndex = 10;

    private static int IvStartIndex = 8;

    internal static int KeyHashOffset = 55;

    internal static int IvHashOffset = 50;

    internal static int KeySizeBytes = 16;

    /// <summary>
    /// Uses a 16-byte key, so this is AES-128 in the provider's default CBC mode with PKCS7
    /// padding. The whole plaintext is buffered in memory, and disposing the CryptoStream also
    /// closes the input stream.
    /// </summary>
    public static byte[] DecryptStream(Stream stream)
    {
        var sha = System.Security.Cryptography.SHA256.Create();
        var hashList1 = DeriveKeyHash(sha);
        var hashList2 = DeriveIvHash(sha);

        var key = new byte[KeySizeBytes];
        for (int i = 0; i < KeySizeBytes; i++)
        {
            key[i] = hashList1[i + KeyStartIndex];
        }

        var iv = new byte[KeySizeBytes];
        for (int i = 0; i < KeySizeBytes; i++)
        {
            iv[i] = hashList2[i + IvStartIndex];
        }

        var aes = new System.Security.Cryptography.AesCryptoServiceProvider()
        {
            Key = key,
            IV = iv
        };

        var ms1 = new MemoryStream();

        using (var cryptoStream = new System.Security.Cryptography.CryptoStream(stream, aes.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read))
            cryptoStream.CopyTo(ms1);

        return ms1.ToArray();
    }

    /// <summary>
    /// Joins two groups of four literal parts into two strings and combines them using
    /// KeyHashOffset. DeriveIvHash does the same using IvHashOffset.
    /// </summary>
    static byte[] DeriveKeyHash(System.Security.Cryptography.HashAlgorithm sha256)
    {
        string PART31 = string.Format("{0}{1}{2}{3}", "<KEY_PART_1>", "<KEY_PART_2>", "<KEY_PART_3>", "<KEY_PART_4>");
        string PART41 = string.Format("{0}{1}{2}{3}", "<KEY_PART_5>", "<KEY_PART_6>", "<KEY_PART_7>", "<KEY_PART_8>");

        var Salt = CombineHashes(PART31, PART41, sha256, KeyHashOffset);
        return Salt;
    }

    static byte[] DeriveIvHash(System.Security.Cryptography.HashAlgorithm sha256)
    {
        string PART51 = string.Format("{0}{1}{2}{3}", "<IV_PART_1>", "<IV_PART_2>", "<IV_PART_3>", "<IV_PART_4>");
        string PART61 = string.Format("{0}{1}{2}{3}", "<IV_PART_5>", "<IV_PART_6>", "<IV_PART_7>", "<IV_PART_8>");

        var Salt = CombineHashes(PART51, PART61, sha256, IvHashOffset);
        return Salt;
    }

    /// <summary>
    /// Hashes each string, adds the two results byte by byte, then hashes the sum again. The shared
    /// hash instance is reused one call after another.
    /// </summary>
    static byte[] CombineHashes(string i1, string i2, System.Security.Cryptography.HashAlgorithm algor, int b)
    {
        var i1block = HashToPrintable(System.Text.Encoding.ASCII.GetBytes(i1), algor, b);
        var i2block = HashToPrintable(System.Text.Encoding.ASCII.GetBytes(i2), algor, b);
        var xor = AddBytes(i2block, i1block);
        var sumMod = HashToPrintable(xor, algor, b);
        return sumMod;
    }

    /// <summary>
    /// Each byte is reduced to 0..124, and values below 48 are raised by baseByte. With 55, a hash
    /// byte of 130 becomes 5 and then 60, while 200 becomes 75 and stays 75.
    /// </summary>
    static byte[] HashToPrintable(byte[] b, System.Security.Cryptography.HashAlgorithm algor, int baseByte)
    {
        var ms = new MemoryStream(b);
        var hash = algor.ComputeHash(ms);

        for (int i = 0; i < hash.Length; i++)
        {
            hash[i] = (byte)(hash[i] % 125);
            if (hash[i] < 48)
            {
                hash[i] += (byte)baseByte;
            }
        }
        return hash;
    }

    /// <summary>
    /// Overwrites and returns the first array. Sums wrap at 256, so 100 + 200 gives 44.
    /// </summary>
    static byte[] AddBytes(byte[] bytes, byte[] byte2)
    {
        for (var i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(bytes[i] + byte2[i]);
        }
        return bytes;
    }

}
