/*
 * Wraps a native human classifier behind IHumanDetector. Configure must run first: it initializes
 * the processor and stores the settings and scale quality that Detect reads. Detect upscales small
 * frames, turns motion-map blobs into relative search boxes (or requests a whole-frame scan) and
 * passes the frame's pixels to the classifier through pinned, referenced memory. It converts the
 * relative results back to pixel rectangles on the scaled frame and filters them by size before
 * returning them. Dispose releases the processor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Analysis.Bricks;
using Size = System.Drawing.Size;
using DisposableClassifier = System.IDisposable;

// Класс-обвязка для обнаружения и распознавания людей.
public class HumanDetector : IDisposable, IHumanDetector
{
    /// <summary>
    /// Minimum frame width and height for detection; smaller frames are upscaled until both reach
    /// these values.
    /// </summary>
    public const double BlobMinWidth = 550;
    public const double ReferenceHeight = 400;
    private readonly ClassificationProcessor _processor;
    private DetectorSettings _objectDetectionInfo;
    private IppScaleQuality _scaleQuality;
    private IBytesMemoryManager _bytesManager;
    private const double DefaultObjectMinSize = 0;
    /// <summary>
    /// Expansion factors applied to motion boxes: 0.9 of the width is added on each side, 0.25 of
    /// the height above and below.
    /// </summary>
    private const double ObjectStartWeight = 0.9;
    private const double ObjectVerticalWeight = 0.25;
    /// <summary>
    /// Passed with RectMinSize to ScanRangeChecker.RectCondition when filtering classifier results
    /// in Detect.
    /// </summary>
    private const double MinClassificationScoreMask = 0.9;
    private const double RectMinSize = 1.8;

    /// <summary>
    /// The concrete classifier is fixed here; it has no usable options until Configure calls
    /// Initialize.
    /// </summary>
    public HumanDetector()
    {
        _processor = new CVHogSvmHumanClassifier();
    }

    /// <summary>
    /// Stores the settings for later use by Detect and must be called before Detect, since Detect
    /// reads SearchWindow from them and uses the chosen scale quality.
    /// </summary>
    public void Configure(DetectorSettings info)
    {
        _objectDetectionInfo = info;

        var classifierData = new ProcessorOptions
        {
            DetectionStep = _objectDetectionInfo.DetectionStep,
            UseTrueDetect = _objectDetectionInfo.UseTrueDetect,
            ObjectMinSize = DefaultObjectMinSize,
            ClassificationParameters = new ScaleOptions
            {
                EventResponseThreshold = 0.5f
            }
        };

        // The processor gets the caller's step and true-detect flag, but a fixed minimum object
        // size of 0 and a response threshold of 0.5.
        _processor.Initialize(classifierData);
        // The quality index selects the interpolation mode used when small frames are upscaled.
        _scaleQuality = ScaleQualityFactory.GetIppQualityByIndex(info.ImageQualityIndex);
    }

    /// <summary>
    /// Анализ кадра. Кадр меньше заданных размеров предварительно масштабируется,
    /// поиск ведется в соответствии с картой движений или на всем кадре
    /// </summary>
    /// <param name="sourceImage">Кадр</param>
    /// <param name="motionMap">Карта движений</param>
    /// <param name="scaledImage">Масштабированный кадр</param>
    /// <returns>Обнаруженные объекты</returns>
    public List<Detection> Detect(ImageData sourceImage, MotionMap motionMap, out ImageData scaledImage)
    {
        var resObj = new List<Detection>();

        var ars = new List<Rect>();

        // Passed to the native side as a byte flag: 1 asks for a whole-frame scan, 0 means scan
        // only the supplied areas.
        var wholeFrame = (byte)0;
        var scaledSize = new Size(sourceImage.Width, sourceImage.Height);
        // сначала масштабируем кадр, если его размер меньше чем наш минимальный
        if (scaledSize.Width < BlobMinWidth
            || scaledSize.Height < ReferenceHeight)
        {
            // пересчитываем размер кадра
            var imageScale = Math.Min(
                sourceImage.Width / BlobMinWidth,
                sourceImage.Height / ReferenceHeight);
            // Dividing by the smaller of the two ratios brings both dimensions to at least the
            // minimum while keeping the aspect ratio; e.g. 275x400 gives min(0.5, 1.0) = 0.5 and a
            // 550x800 frame.
            scaledSize.Width = (int)Math.Round(sourceImage.Width / imageScale);
            scaledSize.Height = (int)Math.Round(sourceImage.Height / imageScale);

            // масштабируем, сохраняя изначальное соотношение сторон
            sourceImage = ImageResizeService.Create().DoResize(sourceImage, scaledSize, _scaleQuality);
        }
        // The caller receives the frame that was actually analysed, so returned rectangles are in
        // its coordinates, not the original frame's.
        scaledImage = sourceImage;

        if (motionMap != null)
        {
            // информация есть, используем ее
            ars = MapRectsToDetectRects(motionMap);
        }
        else
        {
            // информации нет, надо обнаруживать на всем кадре
            wholeFrame = 1;
        }

        try
        {
            // создаем картинку для обнаружителя
            var size = sourceImage.Stride * sourceImage.Height;
            // The memory manager is created once, sized from the first frame's byte count (three
            // times that as capacity), and reused for later frames.
            if (_bytesManager == null)
            {
                _bytesManager = MemoryManagerFactory.GetMemoryManager((long)(size * 3), size);
            }

            // The nested using blocks keep the copied bytes, the referenced image and the raw
            // pointer alive until the native call and result handling finish, then release them
            // innermost first.
            using (var referencedBytes = _bytesManager.CreateReferencedBytesFrom(sourceImage.Data))
            {
                using (var safeImageData = ReferencedImage.CreateReferenced(sourceImage.Timestamp, new Size(sourceImage.Width, sourceImage.Height), sourceImage.Stride, sourceImage.BitsPerPixel, referencedBytes))
                {
                    using (var safeImage = safeImageData.TryGetUnsafeBytes())
                    {
                        // создаем и заполняем данные распознавателя
                        var safeImageVar = new SafeImage(safeImage.Ptr, sourceImage.Width,
                            sourceImage.Height, sourceImage.Stride, (ulong)sourceImage.Timestamp.Ticks);

                        // Areas are relative (0..1) rectangles from MapRectsToDetectRects. When
                        // there is no motion map the array is empty and wholeFrame tells the classifier
                        // to scan everything.
                        var safeAreas = new NativeBox[ars.Count];
                        // Each Rect field is narrowed to float because the native box stores
                        // single-precision relative coordinates.
                        var index = 0;
                        foreach (var rect in ars)
                        {
                            safeAreas[index].Location.X = (float)rect.X;
                            safeAreas[index].Location.Y = (float)rect.Y;
                            safeAreas[index].Size.Width = (float)rect.Width;
                            safeAreas[index].Size.Height = (float)rect.Height;
                            index++;
                        }

                        using (var safeRectArray = new SafeRectArray(safeAreas))
                        {
                            // Bundles the image, the whole-frame flag and the boxes into the
                            // single request the processor accepts.
                            var safeClassifierData = new SafeClassificationData(safeImageVar, wholeFrame, safeRectArray);

                            // обработка кадра
                            var struggleResult = (SafeClassificationResult)_processor.Process(safeClassifierData);

                            // обрабатываем полученный результат
                            if (struggleResult.ResponseCount != 0)
                            {
                                for (var i = 0; i < struggleResult.ResponseCount; i++)
                                {
                                    // размер кадра, на котором велось обнаружение
                                    var origDetRect = new Size(sourceImage.Width, sourceImage.Height);

                                    // преобразуем координаты
                                    var rect = struggleResult[i].Rect;
                                    // Results are relative to the analysed frame, so they are
                                    // multiplied by the scaled frame's width and height.
                                    var detRect = ConvertRelativeCoordinates(rect, origDetRect);
                                    // дополнительно фильтруем по размеру
                                    if (ScanRangeChecker.RectCondition(
                                        (int)detRect.Y,
                                        (int)detRect.Height,
                                        MinClassificationScoreMask,
                                        sourceImage.Height,
                                        _objectDetectionInfo.SearchWindow,
                                        RectMinSize))
                                    {
                                        // сохранение данных
                                        var roundRect = new HumanDetection(detRect, 1d, 0, struggleResult[i].ClassificationScore);
                                        // Each kept result becomes a HumanDetection with scale 1
                                        // and class 0, and AreDateFilled is set to false.
                                        roundRect.AreDateFilled = false;
                                        resObj.Add(roundRect);
                                    }
                                }
                                // Native result memory is handed back to the processor only on
                                // this branch, after all responses have been copied into managed
                                // detections.
                                _processor.DisposeResult(struggleResult);
                            }
                            // The detections are returned from inside the using blocks, so the
                            // native buffers are released as the method exits.
                            return resObj;
                        }
                    }
                }
            }
        }
        catch (SEHException)
        {
            // Native structured exceptions are caught only to be rethrown unchanged, keeping their
            // original stack trace.
            throw;
        }
    }

    /// <summary>
    /// Produces one relative search box per motion object, in the same order as the map's objects.
    /// </summary>
    private static List<Rect> MapRectsToDetectRects(MotionMap motionMap)
    {
        var ars = new List<System.Windows.Rect>();
        var objectsCount = motionMap.motionObjects.Count;
        for (var i = 0; i < objectsCount; i++)
        {
            // получение прямоугольника с движением
            var objRect = MotionConverter.ToRect(motionMap.motionObjects[i]);
            // конвертируем координаты
            var rect = ConvertToRoundedWeightedCoords(new Size(motionMap.Width, motionMap.Height), objRect);
            ars.Add(rect);
        }
        return ars;
    }

    /// <summary>
    /// Конвертирует координаты прямоугольника в относительные с расширением
    /// границ объекта
    /// </summary>
    /// <param name="mapSize">Размер карты</param>
    /// <param name="objRect">Прямоугольник объекта на карте</param>
    /// <returns>Относительный прямоугольник</returns>
    private static Rect ConvertToRoundedWeightedCoords(Size mapSize, Rect objRect)
    {
        // Expansion amounts are truncated to whole units before being applied. Example on a 100x80
        // map: x 40, width 10, y 20, height 40 becomes 31..59 horizontally and 10..70 vertically,
        // i.e. relative (0.31, 0.125, 0.28, 0.75).
        var objWidth = objRect.Width;
        var objHeight = objRect.Height;

        var recX = objRect.X;
        var recRight = objRect.Right;
        var recY = objRect.Y;
        var recBottom = objRect.Bottom;

        // добавлен коэффициент расширения области объекта для выравнивания
        // сильно сужающихся объектов
        recX -= (int)(objWidth * ObjectStartWeight);
        recRight += (int)(objWidth * ObjectStartWeight);

        recY -= (int)(objHeight * ObjectVerticalWeight);
        recBottom += (int)(objHeight * ObjectVerticalWeight);

        // убираем выходы за границы
        recX = Math.Max(recX, 0);
        recY = Math.Max(recY, 0);

        // Edges are clamped to the last valid map index, so the relative width is right minus left
        // with no +1.
        recRight = Math.Min(recRight, mapSize.Width - 1);
        recBottom = Math.Min(recBottom, mapSize.Height - 1);

        // конвертируем к относительным координатам
        var width = mapSize.Width;
        var height = mapSize.Height;
        // Dividing by the map size yields fractions of the frame, which lets the classifier apply
        // the boxes to a frame of any resolution.
        return new Rect((double)recX / width, (double)recY / height,
            (double)(recRight - recX) / width,
            (double)(recBottom - recY) / height);
    }

    /// <summary>
    /// Конвертирует относительные координаты в координаты на изображении
    /// </summary>
    /// <param name="rect">Относительный прямоугольник</param>
    /// <param name="imageSize">Размер изображения</param>
    /// <returns>Прямоугольник на изображении</returns>
    private Rect ConvertRelativeCoordinates(NativeBox rect, Size imageSize)
    {
        // преобразуем относительные координаты относительно размера изображения
        var width = rect.Size.Width * imageSize.Width;
        // Each component is scaled independently by the image width or height, so a box of (0.5,
        // 0.5, 0.25, 0.25) on 550x800 becomes x 275, y 400, 137.5 wide, 200 high.
        var height = rect.Size.Height * imageSize.Height;
        var x = rect.Location.X * imageSize.Width;
        var y = rect.Location.Y * imageSize.Height;

        var detRect = new Rect(x, y, width, height);
        return detRect;
    }

    /// <summary>
    /// Disposes the wrapped processor through IDisposable; the detector is not usable afterwards.
    /// </summary>
    public void Dispose()
    {
        ((DisposableClassifier)_processor)?.Dispose();
    }
}
