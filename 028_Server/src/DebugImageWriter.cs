/*
 * Builds debug output for a detection run. ReadDebugFlag turns debug mode on when the flag file
 * exists, taking the first line of that file as the output folder and creating it. SaveImages
 * needs the static Cropper to be set first. For each detection it cuts a patch around the tracker
 * bounds and draws the frame region in a colour chosen by result type. It then writes the type
 * name on a white strip and saves the image as a numbered PNG.
 */
using Gardalor;
using HardHatDetection.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

/// <summary>
/// Утилиты для стадии отладки
/// </summary>
internal static class DebugImageWriter
{
    internal const string ReportTag = "We";

    internal const string SuffixTag = "Xt";



    /// <summary>
    /// Счетчик файлов для отладки
    /// </summary>
    private static int _fileCounter;

    /// <summary>
    /// Must be assigned before SaveImages runs, because every saved image is cut out through it;
    /// being static, it is shared by all callers.
    /// </summary>
    public static ImageCropper Cropper;

    /// <summary>
    /// Проверка наичия файла включения режима отладки
    /// Запись в нем значения пути, в который перемещать файлы
    /// </summary>
    public static Tuple<bool, string> ReadDebugFlag()
    {
        if (!File.Exists(DetectionSettings.DebugFlagFileName))
        {
            return new Tuple<bool, string>(false, string.Empty);
        }

        string[] readAllLines = File.ReadAllLines(DetectionSettings.DebugFlagFileName);
        // An empty flag file gives a null path, so the result is (true, null) and no directory is
        // created: debug mode is on but there is no output folder.
        string text = readAllLines.Length == 0 ? null : readAllLines[0];
        if (!(text == null))
        {
            Directory.CreateDirectory(text);
        }

        return new Tuple<bool, string>(true, text);
    }

    /// <summary>
    /// Визуализация обнаруженной наружности для отладок
    /// </summary>
    public static void SaveImages(ImageData source, IReadOnlyList<DetectionSample> detectionResults, string path)
    {
        foreach (var detectionResult in detectionResults)
        {
            var location = detectionResult.TrackedRegion.Tracker.Bounds;

            // The factors 0, 0.2 and 0.4 keep the box's top edge, trim a tenth of the width from
            // each side and keep the upper 40% of the height; a 200x300 box yields a 160x120
            // patch.
            var bitmap = ImageConverter.ToBitmap(Cropper.CreatePatternImage(source, location, 0d, 0.2, 0.4));

            var graphics = Graphics.FromImage(bitmap);

            // Whites out the bottom 20 rows as a label strip; the text drawn at Height - 15 lands
            // inside it.
            graphics.FillRectangle(new SolidBrush(Color.White), new Rectangle(0, bitmap.Height - 20, bitmap.Width, bitmap.Height));

            var font = new Font("Lucida Console", 10);
            var solidBrush = new SolidBrush(Color.Black);

            string text;
            Pen pen;
            switch (detectionResult.ResultType)
            {
                case DetectionResultType.Undefined:
                    text = "Undefined";
                    pen = new Pen(Color.Black, 2);
                    break;
                case DetectionResultType.HumanNoHead:
                    text = "HumanNoHead";
                    pen = new Pen(Color.Yellow, 2);
                    break;
                case DetectionResultType.HumanWrongHead:
                    text = "HumanWrongHead";
                    pen = new Pen(Color.DarkViolet, 2);
                    break;
                case DetectionResultType.HumanInHardHat:
                    text = "HumanInHardHat";
                    pen = new Pen(Color.Green, 2);
                    break;
                case DetectionResultType.HumanWithoutHardHat:
                    text = "HumanWithoutHardHat";
                    pen = new Pen(Color.Red, 2);
                    break;
                default:
                    // An unrecognised result type throws and stops saving the rest of the list.
                    throw new ArgumentOutOfRangeException();
            }

            var bounds = detectionResult.FrameDetection.Region;
            // The region is drawn with its coordinates unchanged, in the patch's own pixel space.
            graphics.DrawRectangle(pen, bounds);
            graphics.DrawString(text, font, solidBrush, 0, bitmap.Height - 15);

            // The counter is static, so numbering continues across calls (0000.png, 0001.png, …)
            // and grows past four digits after 9999.
            bitmap.Save(path + "\\" + $"{_fileCounter++:D4}.png");
        }
    }
}
