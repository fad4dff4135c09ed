/*
 * Helper routines for a sliding-window object detector: loading a classifier tree from XML,
 * reconciling its classes with camera settings, and turning motion-map blobs into search
 * rectangles on a scaled frame. ScanWindows uses ComputeStep to space window positions and returns
 * detections in the caller's coordinates. ScaleDetections then maps those detections to another
 * scale. IsRowWithinBand and FindScaleStep are standalone checks that decide whether a region
 * suits a step size and which scale stage fits a given size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.Classifier;
using CommonTools.Indexator;

/// <summary>
/// Хелпер для обработки классификатора.
/// </summary>
internal static class DetectionUtils
{
    /// <summary>
    /// Builds a new ClassifierTree and lets TreeClassifierXmlReader fill it from the stream; the
    /// stream must be positioned at the start of the XML document.
    /// </summary>
    public static ClassifierTree LoadClassifierTree(FileStream stream)
    {
        // Whitespace nodes are skipped so the tree reader only sees element and text content.
        var xmlReaderSettings = new XmlReaderSettings() { IgnoreWhitespace = true };
        var reader = XmlReader.Create(stream, xmlReaderSettings);
        var xmlReader = new TreeClassifierXmlReader();
        var result = new ClassifierTree();
        xmlReader.ReadFromXml(reader, result);
        return result;
    }

    /// <summary>
    /// Проверяет полную ли спецификацию классов поддерживает классификатор.
    /// </summary>
    /// <param name="treeClassifier">Классификатор</param>
    /// <param name="camPos">Настройки камеры</param>
    public static bool CheckPossibleClassesCorrectness(ClassifierTree treeClassifier, CamerasPositions camPos)
    {
        // A supported class counts as unsupported when the possible-class value that
        // DetectionFactory derives from it is missing from the set allowed by the camera
        // positions.
        var possibleClasses = CameraClassFilter.GetPossibleClasses(camPos);
        var supportedClasses = treeClassifier.GetSupportedClassesIds();
        var unsupportedClasses = new List<int>(supportedClasses.Count);
        foreach (var supportedClass in supportedClasses)
        {
            var pc = DetectionFactory.GetPossibleClasses(supportedClass);
            if (!possibleClasses.Contains(pc))
                unsupportedClasses.Add(supportedClass);
        }
        // Note the inverted meaning: true is returned when every supported class is unsupported,
        // which includes an empty list, and false when all of them are allowed.
        if (unsupportedClasses.Count == supportedClasses.Count)
        {
            return true;
        }
        if (unsupportedClasses.Count == 0)
        {
            return false;
        }
        // Mixed case: the tree is told to treat only the unsupported classes as not present, and
        // the tree's own answer is returned.
        return treeClassifier.SetUnsupportedAsNotPresent(unsupportedClasses);
    }

    /// <summary>
    /// Returns one rectangle per motion object, in scaled-image pixels, or a single full-frame
    /// rectangle when no motion map is given; the list is never empty unless the map has no
    /// objects.
    /// </summary>
    public static List<Rectangle> MapRectsToDetectRects(ImageData scaledImage, MotionMap motionMap, DetectorSettings coeffs)
    {
        var rects = new List<Rectangle>();
        var mapWidth = scaledImage.Width;
        var mapHeight = scaledImage.Height;
        if (motionMap != null)
        {
            var objectsCount = motionMap.motionObjects.Count;
            // The horizontal ratio is also used for vertical coordinates, so the map and image are
            // assumed to share an aspect ratio; e.g. a 100-wide map on a 550-wide image gives coef
            // 5.5.
            var coef = (double)scaledImage.Width / (double)motionMap.Width;

            for (var i = 0; i < objectsCount; i++)
            {
                // получение прямоугольника с движением
                var objRect = MotionConverter.ToRect(motionMap.motionObjects[i]);

                // The motion rectangle is first clamped to the motion map so scaling starts from
                // valid map cells.
                var recX = Math.Max((int)objRect.Left, 0);
                var recY = Math.Max((int)objRect.Top, 0);
                var recRight = Math.Min((int)objRect.Right, motionMap.Width - 1);
                var recBottom = Math.Min((int)objRect.Bottom, motionMap.Height - 1);

                // Example with coef 5.5: map left 10 and right 19 become 55 and 104.5, giving a
                // width of 50.5 after the +1 below.
                var collRecX = recX * coef;
                var collRecRight = recRight * coef;
                var collRecY = recY * coef;
                var collRecBottom = recBottom * coef;

                //добавили коэффициенты для выравнивания
                //сильно сужающихся объектов

                var collRecWidth =
                    (collRecRight - collRecX) + 1;
                var collRecheight =
                    (collRecBottom - collRecY) + 1;

                // Horizontal growth uses the same coefficient on both sides; with a coefficient of
                // 0.9 and width 50.5, each side grows by (int)45.45 = 45, so 55..104.5 becomes
                // 10..149.5.
                collRecX -= (int)(collRecWidth * coeffs.ObjectStartWeightCoef);
                collRecRight += (int)(collRecWidth * coeffs.ObjectStartWeightCoef);

                // Vertical growth is asymmetric: the top and bottom have separate coefficients, so
                // a box can be extended more toward the feet than the head, or the reverse.
                collRecY -= (int)(collRecheight * coeffs.ObjectHeightStartWeightCoef);
                collRecBottom += (int)(collRecheight * coeffs.ObjectHeightEndWeightCoef);

                //убираем выходы за границы
                collRecX = Math.Max(collRecX, 0);
                collRecY = Math.Max(collRecY, 0);

                // Clamping to mapWidth - 1 and mapHeight - 1 keeps right and bottom as inclusive
                // pixel indices inside the scaled image.
                collRecRight = Math.Min(collRecRight, mapWidth - 1);
                collRecBottom = Math.Min(collRecBottom, mapHeight - 1);
                // If the box lies entirely below the image, clamping can put bottom above top;
                // forcing them equal keeps the height at least 1.
                if (collRecBottom < collRecY)
                {
                    collRecBottom = collRecY;
                }

                // Fractional edges are truncated here, and the +1 converts the inclusive right and
                // bottom into width and height.
                var newRect = new Rectangle((int)collRecX, (int)collRecY, (int)(collRecRight - collRecX + 1), (int)(collRecBottom - collRecY + 1));
                rects.Add(newRect);
            }
        }
        else
        {
            // информации нет, надо обнаруживать на всем кадре
            var newRect = new Rectangle(0, 0, mapWidth, mapHeight);
            rects.Add(newRect);
        }
        return rects;
    }

    /// <summary>
    /// The step grows linearly with distance from the middle of the range; e.g. height 10,
    /// mapHeight 100, a 0.1, b 2 gives |10-50| = 40, then 0.1*40 + 2 + 0.5 = 6.5, truncated to 6.
    /// </summary>
    public static int ComputeStep(double height, double mapHeight, double a, double b)
    {
        // The parameter is reused to hold the distance from the centre line, not the original
        // position.
        height = System.Math.Abs(height - mapHeight / 2.0);
        return (int)(a * height + b + 0.5);
    }

    /// <summary>
    /// Проверка на размер.
    /// </summary>
    public static bool IsRowWithinBand(Rectangle rect, double imgScale, int step, int motionMapHeight, bool useTrueDetect, int rectMinSize, double percentCoef = 0.5)
    {
        // When true detection is off, every rectangle passes regardless of step or size.
        if (!useTrueDetect)
            return true;
        // The rectangle is mapped back to motion-map rows by dividing by imgScale and clamped to
        // the map. It passes if step falls in the band (percentCoef * rows, rows]; e.g. 20 rows
        // with 0.5 accepts steps 11 to 20. It also passes whenever its height equals rectMinSize.
        var minTop = (int)(rect.Top / imgScale);
        var maxBottom = (int)(rect.Bottom / imgScale);
        minTop = System.Math.Max(0, minTop);
        maxBottom = System.Math.Min(motionMapHeight - 1, maxBottom);
        // дополнительная фильтрация по размеру
        return (step <= maxBottom - minTop + 1) && (step > (maxBottom - minTop + 1) * percentCoef) || (rect.Height == rectMinSize);
    }

    /// <summary>
    /// Получаем последнюю ступень, подходящую для заданного размера.
    /// </summary>
    public static ScaleStage FindScaleStep(List<ScaleStage> stages, int size)
    {
        // Walks backward from the last stage and returns the first one whose MinSize does not
        // exceed size; returns null for an empty list or when every stage needs a larger size.
        var last = stages.Count - 1;
        while (last >= 0 && stages[last].MinSize > size)
            last -= 1;
        return last < 0 ? null : stages[last];
    }

    /// <summary>
    /// Проход окном классификатора по заданной области.
    /// </summary>
    public static IEnumerable<Detection> ScanWindows(ScaleStage stage, FeatureModel model, ImageData image, SearchWindow searchWindow, ScanParameters parameters, Rectangle area)
    {
        // All scanning happens in the stage's image coordinates; area arrives in caller
        // coordinates and is divided by parameters.Scale, and detections are multiplied back.
        var result = new List<Detection>();
        var imageWidth = parameters.ImageWidth;
        var imageHeight = parameters.ImageHeight;
        var minSizeRatio = parameters.MinSizeRatio;
        var windowWidth = parameters.WindowWidth;
        var windowHeight = parameters.WindowHeight;
        var scale = parameters.Scale;

        var left = (int)(area.Left / scale);
        var top = (int)(area.Top / scale);
        var right = (int)(area.Right / scale);
        var bottom = (int)(area.Bottom / scale);
        left = Math.Max(0, left);
        right = Math.Min(imageWidth - 1, right);
        top = Math.Max(0, top);
        bottom = Math.Min(imageHeight - 1, bottom);

        // Slopes of 10 / extent make ComputeStep range from 2 pixels at the centre to (int)(5 +
        // 2.5) = 7 at the edges, so the centre of the area is sampled more densely.
        double areaWidth = right - left;
        double areaHeight = bottom - top;
        var heightSlope = 10d / areaHeight;
        var widthSlope = 10d / areaWidth;

        // окно не должно выходить за границы области
        right -= windowWidth - 1;
        // Right and bottom now bound the window's top-left corner so the whole window stays inside
        // the area.
        bottom -= windowHeight - 1;

        var offsetY = top;
        while (offsetY < bottom)
        {
            // Whole rows are skipped when ScanRangeChecker rejects a window of this height at this
            // vertical offset for the configured search window.
            if (ScanRangeChecker.RectCondition(offsetY, windowHeight, 0.9, imageHeight, searchWindow, minSizeRatio))
            {
                var offsetX = left;
                while (offsetX < right)
                {
                    var points = new List<FeaturePoint>();
                    // A fresh point list per window collects the features the stage used; a class
                    // of -1 means no object, and the score comes out alongside the class.
                    var objectClass = stage.Classify(model, offsetX, offsetY, 1d, out var score, points);
                    if (objectClass != -1)
                    {
                        // Position and window size are multiplied by scale and truncated to return
                        // to caller coordinates.
                        var detection = DetectionFactory.Create((int)(offsetX * scale), (int)(offsetY * scale),
                            (int)(windowWidth * scale), (int)(windowHeight * scale), scale, objectClass, score);
                        detection.FeaturePoints = points;
                        result.Add(detection);
                    }
                    // The horizontal step is measured from the window centre relative to the area,
                    // so it depends on position rather than on the classification result.
                    offsetX += ComputeStep(offsetX - left + windowWidth / 2d, areaWidth, widthSlope, 2d);
                }
            }
            // The row advances whether or not the row passed the range check, using the same
            // centre-weighted stepping as the columns.
            offsetY += ComputeStep(offsetY - top + windowHeight / 2d, areaHeight, heightSlope, 2d);
        }
        return result;
    }

    /// <summary>
    /// Пересчитывает обнаружения к другому масштабу.
    /// </summary>
    public static List<Detection> ScaleDetections(IEnumerable<Detection> detections, double scale)
    {
        var result = new List<Detection>();
        foreach (var detection in detections)
        {
            // Coordinates and sizes are divided by scale and truncated, and the stored scale is
            // divided too, so a detection at scale 2 rescaled by 2 ends at scale 1.
            var scaled = DetectionFactory.Create((int)(detection.X / scale), (int)(detection.Y / scale),
                (int)(detection.Width / scale), (int)(detection.Height / scale),
                detection.Scale / scale, detection.ObjectClass, detection.ClassificationScore);
            // The new detection is given the original's FeaturePoints property value rather than a
            // rebuilt set of points.
            scaled.FeaturePoints = detection.FeaturePoints;
            result.Add(scaled);
        }
        return result;
    }
}
