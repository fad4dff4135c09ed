using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.Classifier;
using CommonTools.Indexator;

/// <summary>
/// Engine of the tree-classifier detectors: one analyzer per classifier file, each scanning the search areas
/// of a frame with its classifier's window over a pyramid of scales.
/// </summary>
public abstract class DetectorBase : IFrameProcessor
{
    protected List<ObjectAnalyzer> Analyzers;

    protected AnalysisConfig Config;

    protected IAnalysisFactory Factory = new AnalysisFactory();

    /// <summary>
    /// Loads the classifiers of path (a classifier's XML file, or a folder of them, taken by name). A classifier
    /// none of whose classes can be seen from the camera is skipped; one with some loses the others.
    /// </summary>
    protected void Load(AnalysisConfig config, string path)
    {
        Config = config;
        var files = Directory.Exists(path) ? Directory.GetFiles(path, "*.xml") : new[] { path };
        Array.Sort(files, StringComparer.Ordinal);
        Analyzers = new List<ObjectAnalyzer>();
        foreach (var file in files)
        {
            ClassifierTree tree;
            using (var stream = File.OpenRead(file))
                tree = DetectionUtils.LoadClassifierTree(stream);
            if (!DetectionUtils.CheckPossibleClassesCorrectness(tree, config.CameraPosition))
                Analyzers.Add(new ObjectAnalyzer(tree, config));
        }
    }

    /// <summary>
    /// Objects of the analyzers' classes in the zones (pixels of the frame scaled to width x height; null, or
    /// wholeFrame, searches the whole frame), best score first, at most maxObjects, in pixels of the searched frame
    /// (searchedImage).
    /// </summary>
    protected List<DetectedObject> FindObjects(ImageData image, int width, int height, List<ObjectAnalyzer> analyzers, List<Rectangle> zones, int maxObjects, DetectionOptions options, out ImageData searchedImage, bool wholeFrame)
    {
        searchedImage = image.Width == width && image.Height == height
            ? image
            : ImageResizeService.Create().DoResize(image, new Size(width, height), ScaleQualityFactory.GetIppQualityByIndex(Config.Settings.ImageQualityIndex));
        var found = new List<DetectedObject>();
        if (analyzers == null)
            return found;
        var objects = Factory.CreateObjectList();
        var motion = Factory.CreateMotionAnalyzer();
        var areas = wholeFrame || zones == null ? new List<Rectangle> { new Rectangle(0, 0, width, height) } : zones;
        foreach (var area in areas)
        {
            motion.Update(searchedImage.Data, width, height, searchedImage.Stride, objects, area);
            foreach (var analyzer in analyzers)
            {
                analyzer.Options = options;
                found.AddRange(analyzer.Detect(motion, width, height));
            }
        }
        found.Sort((a, b) => b.ClassificationScore.CompareTo(a.ClassificationScore));
        if (found.Count > maxObjects)
            found.RemoveRange(maxObjects, found.Count - maxObjects);
        return found;
    }

    void IFrameProcessor.Initialize(AnalysisConfig config)
    {
        Load(config, config.ClassifierPath);
    }

    /// <summary>
    /// Searches the frame where the motion map moves (its areas widened by the settings), or the whole frame
    /// without a map.
    /// </summary>
    public List<DetectedObject> ProcessFrame(ImageData image, MotionMap motionMap, out ImageData searchedImage)
    {
        var zones = DetectionUtils.MapRectsToDetectRects(image, motionMap, Config.Settings);
        return FindObjects(image, image.Width, image.Height, Analyzers, zones, Config.MaxObjects, Config.Options, out searchedImage, false);
    }

    public void Dispose()
    {
        Analyzers = null;
    }
}

/// <summary>
/// What a detector is loaded with.
/// </summary>
public class AnalysisConfig
{
    public CamerasPositions CameraPosition;

    public DetectorSettings Settings = new DetectorSettings();

    /// <summary>
    /// Classifier file or folder read by IFrameProcessor.Initialize.
    /// </summary>
    public string ClassifierPath;

    /// <summary>
    /// Options and object count of ProcessFrame.
    /// </summary>
    public DetectionOptions Options = new DetectionOptions();

    public int MaxObjects = 100;
}

public class DetectionOptions
{
    /// <summary>
    /// Lowest classification score kept.
    /// </summary>
    public double MinScore;

    /// <summary>
    /// Ratio (above 1) of one scale of the search pyramid to the next.
    /// </summary>
    public double ScaleFactor = 1.25;

    /// <summary>
    /// With a search window: the smallest window height kept is the expected height divided by this.
    /// </summary>
    public double MinSizeRatio = 2;

    /// <summary>
    /// Largest overlap (intersection over union) of two objects of one class; the weaker one is dropped.
    /// </summary>
    public double MaxOverlap = 0.3;
}

/// <summary>
/// An object found by a tree-classifier detector.
/// </summary>
public class DetectedObject : Detection
{
}

/// <summary>
/// What DetectionUtils scans with: the frame at this scale and the classifier's window.
/// </summary>
public class ScanParameters
{
    public int ImageWidth;
    public int ImageHeight;
    public double MinSizeRatio;
    public int WindowWidth;
    public int WindowHeight;
    public double Scale;
}

public static class DetectionFactory
{
    public static DetectedObject Create(int x, int y, int width, int height, double scale, int objectClass, double score)
    {
        return new DetectedObject { X = x, Y = y, Width = width, Height = height, Scale = scale, ObjectClass = objectClass, ClassificationScore = score };
    }

    /// <summary>
    /// The class of a classifier's class id (the ids are the values of PossibleClasses).
    /// </summary>
    public static PossibleClasses GetPossibleClasses(int objectClass)
    {
        return (PossibleClasses)objectClass;
    }
}
