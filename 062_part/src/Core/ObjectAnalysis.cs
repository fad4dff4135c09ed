using System;
using System.Collections.Generic;
using System.Drawing;
using Gardalor.Analysis.Classifier;

/// <summary>
/// An object on the frame being searched: its box, class and score.
/// </summary>
public class ObjectHandle
{
    public Rectangle Bounds;
    public int ClassId = -1;
    public double Score;
}

/// <summary>
/// The objects found on one frame.
/// </summary>
public class ObjectList : IObjectList
{
    private readonly List<ObjectHandle> _items = new List<ObjectHandle>();

    public int Width { get; private set; }

    public int Height { get; private set; }

    /// <summary>
    /// A new frame of this size: the list empties.
    /// </summary>
    public void Update(int width, int height)
    {
        Width = width;
        Height = height;
        _items.Clear();
    }

    public void Add(ObjectHandle handle, int index)
    {
        _items.Insert(index, handle);
    }

    public void Add(ObjectHandle handle)
    {
        _items.Add(handle);
    }

    public void Remove(ObjectHandle handle)
    {
        _items.Remove(handle);
    }

    public void Replace(ObjectHandle oldHandle, ObjectHandle newHandle, int index)
    {
        _items.Remove(oldHandle);
        _items.Insert(index, newHandle);
    }

    public void Replace(ObjectHandle oldHandle, ObjectHandle newHandle)
    {
        var index = _items.IndexOf(oldHandle);
        if (index < 0)
            _items.Add(newHandle);
        else
            _items[index] = newHandle;
    }

    public ObjectHandle CreateObject()
    {
        return new ObjectHandle();
    }

    public int GetCount()
    {
        return _items.Count;
    }

    public ObjectHandle GetAt(int index)
    {
        return _items[index];
    }

    public void Release(ObjectHandle handle)
    {
        _items.Remove(handle);
    }

    public bool Contains(ObjectHandle handle)
    {
        return _items.Contains(handle);
    }

    /// <summary>
    /// In the list and touching the area.
    /// </summary>
    public bool Contains(ObjectHandle handle, Rectangle area)
    {
        return _items.Contains(handle) && handle.Bounds.IntersectsWith(area);
    }
}

/// <summary>
/// The frame being searched (its brightness at each scale of the search), the area searched now and the objects
/// found on it.
/// </summary>
public class FrameMotionAnalyzer : IMotionAnalyzer
{
    /// <summary>
    /// A change of mean brightness above this moves an object.
    /// </summary>
    public const double MovingLevel = 8;

    private readonly Dictionary<Size, FeatureModel> _scaled = new Dictionary<Size, FeatureModel>();
    private byte[] _data;
    private int _stride;

    public FeatureModel Model { get; private set; }

    public IObjectList Objects { get; private set; }

    public Rectangle Area { get; private set; }

    /// <summary>
    /// Takes the area of the frame (packed pixels, stride / width bytes each) to search next; a new frame, or
    /// another list, empties the list.
    /// </summary>
    public void Update(byte[] data, int width, int height, int stride, IObjectList objects, Rectangle area)
    {
        if (data != _data || Model == null || width != Model.Width || height != Model.Height || stride != _stride || objects != Objects)
        {
            _data = data;
            _stride = stride;
            _scaled.Clear();
            Model = new FeatureModel(data, width, height, stride, stride / width);
            objects.Update(width, height);
            Objects = objects;
        }
        Area = area;
    }

    /// <summary>
    /// The frame at a size of the search pyramid.
    /// </summary>
    public FeatureModel GetModel(int width, int height)
    {
        if (width == Model.Width && height == Model.Height)
            return Model;
        var size = new Size(width, height);
        FeatureModel model;
        if (!_scaled.TryGetValue(size, out model))
            _scaled[size] = model = Model.Resize(width, height);
        return model;
    }

    /// <summary>
    /// How much the box of the object at (x, y) looks like the object (1: same mean brightness, 0: opposite).
    /// </summary>
    public double GetScore(int x, int y, ObjectHandle handle)
    {
        var b = handle.Bounds;
        return 1 - Math.Abs(Model.Mean(x, y, b.Width, b.Height) - Model.Mean(b.X, b.Y, b.Width, b.Height)) / 255;
    }

    /// <summary>
    /// Whether the object's box on another frame (laid out as this one) differs from this frame by more than
    /// MovingLevel.
    /// </summary>
    public bool IsMoving(byte[] data, ObjectHandle handle)
    {
        var b = Rectangle.Intersect(handle.Bounds, new Rectangle(0, 0, Model.Width, Model.Height));
        if (b.IsEmpty)
            return false;
        var bytesPerPixel = _stride / Model.Width;
        var colours = Math.Min(bytesPerPixel, 3);
        long sum = 0;
        for (var y = b.Top; y < b.Bottom; y++)
            for (var x = b.Left; x < b.Right; x++)
            {
                var p = y * _stride + x * bytesPerPixel;
                var pixel = 0;
                for (var c = 0; c < colours; c++)
                    pixel += data[p + c];
                sum += pixel / colours;
            }
        return Math.Abs((double)sum / (b.Width * b.Height) - Model.Mean(b.X, b.Y, b.Width, b.Height)) > MovingLevel;
    }

    public void Clear(ObjectHandle handle)
    {
        Objects.Release(handle);
    }
}

/// <summary>
/// The analyzer of one classifier: finds its classes in the area of the frame that a FrameMotionAnalyzer holds.
/// </summary>
public class ObjectAnalyzer : IObjectAnalyzer
{
    private readonly AnalysisConfig _config;

    public ObjectAnalyzer(ClassifierTree tree, AnalysisConfig config)
    {
        Tree = tree;
        _config = config;
        Options = config.Options;
    }

    public ClassifierTree Tree { get; private set; }

    public DetectionOptions Options { get; set; }

    /// <summary>
    /// The first class the classifier reports; -1 without one.
    /// </summary>
    public int ClassId
    {
        get
        {
            var classes = Tree.GetSupportedClassesIds();
            return classes.Count == 0 ? -1 : classes[0];
        }
    }

    /// <summary>
    /// Height in pixels of the smallest object found: the window, or the first stage's size when larger.
    /// </summary>
    public double GetMinObjHeight()
    {
        return Tree.Stages.Count == 0 ? 0 : Math.Max(Tree.Stages[0].MinSize, Tree.WindowHeight);
    }

    /// <summary>
    /// Scans the area at each scale (the window times 1, ScaleFactor, ScaleFactor², … while it fits the frame)
    /// with the stage for that object height; objects under MinScore or overlapping a better one of their class
    /// are dropped; the others join the frame's objects and are returned.
    /// </summary>
    public List<DetectedObject> Detect(IMotionAnalyzer analyzer, int width, int height)
    {
        var frame = (FrameMotionAnalyzer)analyzer;
        var found = new List<Detection>();
        for (var scale = 1d; Tree.WindowWidth * scale <= width && Tree.WindowHeight * scale <= height; scale *= Options.ScaleFactor)
        {
            var stage = DetectionUtils.FindScaleStep(Tree.Stages, (int)(Tree.WindowHeight * scale));
            if (stage == null)
                continue;
            var parameters = new ScanParameters
            {
                ImageWidth = (int)(width / scale),
                ImageHeight = (int)(height / scale),
                MinSizeRatio = Options.MinSizeRatio,
                WindowWidth = Tree.WindowWidth,
                WindowHeight = Tree.WindowHeight,
                Scale = scale
            };
            var model = frame.GetModel(parameters.ImageWidth, parameters.ImageHeight);
            found.AddRange(DetectionUtils.ScanWindows(stage, model, null, _config.Settings.SearchWindow, parameters, frame.Area));
        }
        found.Sort((a, b) => b.ClassificationScore.CompareTo(a.ClassificationScore));
        var result = new List<DetectedObject>();
        foreach (DetectedObject detection in found)
        {
            var bounds = new Rectangle((int)detection.X, (int)detection.Y, (int)detection.Width, (int)detection.Height);
            if (detection.ClassificationScore < Options.MinScore || Overlaps(frame.Objects, detection.ObjectClass, bounds))
                continue;
            var handle = frame.Objects.CreateObject();
            handle.Bounds = bounds;
            handle.ClassId = detection.ObjectClass;
            handle.Score = detection.ClassificationScore;
            frame.Objects.Add(handle);
            result.Add(detection);
        }
        return result;
    }

    /// <summary>
    /// The count of this classifier's objects at (x, y) scoring at least threshold; they are added to handles and
    /// the best score is put in score.
    /// </summary>
    public int Evaluate(IMotionAnalyzer analyzer, int x, int y, double threshold, out double score, List<ObjectHandle> handles)
    {
        var objects = ((FrameMotionAnalyzer)analyzer).Objects;
        var point = new Rectangle(x, y, 1, 1);
        score = 0;
        var count = 0;
        for (var i = 0; i < objects.GetCount(); i++)
        {
            var handle = objects.GetAt(i);
            if (!Tree.IsPresent(handle.ClassId) || handle.Score < threshold || !objects.Contains(handle, point))
                continue;
            handles.Add(handle);
            score = Math.Max(score, handle.Score);
            count++;
        }
        return count;
    }

    /// <summary>
    /// Forgets this classifier's objects on the frame.
    /// </summary>
    public void Learn(IMotionAnalyzer analyzer)
    {
        var objects = ((FrameMotionAnalyzer)analyzer).Objects;
        for (var i = objects.GetCount() - 1; i >= 0; i--)
        {
            var handle = objects.GetAt(i);
            if (Tree.IsPresent(handle.ClassId))
                analyzer.Clear(handle);
        }
    }

    private bool Overlaps(IObjectList objects, int classId, Rectangle bounds)
    {
        for (var i = 0; i < objects.GetCount(); i++)
        {
            var other = objects.GetAt(i);
            if (other.ClassId != classId)
                continue;
            var common = Rectangle.Intersect(other.Bounds, bounds);
            double shared = common.Width * common.Height;
            if (shared / (bounds.Width * bounds.Height + other.Bounds.Width * other.Bounds.Height - shared) > Options.MaxOverlap)
                return true;
        }
        return false;
    }
}

public class AnalysisFactory : IAnalysisFactory
{
    public IObjectList CreateObjectList()
    {
        return new ObjectList();
    }

    public IMotionAnalyzer CreateMotionAnalyzer()
    {
        return new FrameMotionAnalyzer();
    }
}
