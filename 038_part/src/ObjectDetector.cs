using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AbandonedObject.Common;
using Analysis.Bricks;
using Gardalor;

/// <summary>
/// Finds objects that were left in the scene. Three background models of growing memory follow
/// the grey picture (CountingUpdateStrategy: the quick one takes every frame, the middle one the
/// quick one's background every 2nd frame, the slow one the middle one's every 4th). A left object
/// soon becomes part of the quick background but not yet of the slow one, so where the two differ,
/// and the frame matches the quick background (nothing moves there), something has stayed. Such
/// regions are followed from analysis to analysis; one that stays for the alarm time, with enough
/// detections, is returned once.
/// </summary>
class ObjectDetector : IDisposable
{
    private const float QuickRate = 0.25f;
    private const float MiddleRate = 0.1f;

    private readonly AbandonedObjectSettings _settings;
    private readonly AnalysisParamsFactory _factory = new AnalysisParamsFactory();
    private readonly UpdateStrategy _strategy = new CountingUpdateStrategy();
    private readonly Background _quick;
    private readonly Background _middle;
    private readonly Background _slow;
    private readonly float _diffThreshold;
    private readonly List<TrackedAbandonedObject> _candidates = new List<TrackedAbandonedObject>();
    private int _frameNumber;

    public ObjectDetector(AbandonedObjectSettings settings)
    {
        _settings = settings;
        _diffThreshold = _factory.CreateMotionAnalysisParams(settings).DiffThreshold * 255;
        var detection = _factory.CreateStandardParams(settings);
        _quick = CreateModel(QuickRate);
        _middle = CreateModel(MiddleRate);
        _slow = CreateModel(1f / Math.Max(2f, detection.BlurSize));
    }

    private static Background CreateModel(float rate)
    {
        var model = new CVBackgroundModel();
        model.Initialize(new BackgroundSettings { Key = new ScoredIndex { Score = rate }, LearningFrames = 1 });
        return model;
    }

    /// <summary>
    /// Takes a BGR24 frame; returns the objects whose alarm is due with this frame (each object
    /// once).
    /// </summary>
    public IEnumerable<TrackedAbandonedObject> FindObject(ImageData image)
    {
        _frameNumber++;
        int width = image.Width, height = image.Height;
        var grey = ToGrey(image);
        var found = new List<TrackedAbandonedObject>();
        var handle = GCHandle.Alloc(grey, GCHandleType.Pinned);
        try
        {
            var frame = new SafeImage(handle.AddrOfPinnedObject(), width, height, width, (ulong)image.Timestamp.Ticks);
            var result = _strategy.Evaluate(frame, _quick, _middle, _slow);
            if (!result.IsUpdatedWithIncreased)
                return found;

            var quick = result.WithLowering.Background.ToArray();
            var slow = result.Fixed.Background.ToArray();
            var mask = new byte[width * height];
            for (int i = 0; i < mask.Length; i++)
                if (Math.Abs(quick[i] - slow[i]) > _diffThreshold && Math.Abs(grey[i] - quick[i]) <= _diffThreshold)
                    mask[i] = 255;

            int[] labels;
            var regions = FindRegions(mask, width, height, out labels);
            Follow(regions, width, height, new SafeMask(mask), image.Timestamp);

            foreach (var candidate in _candidates)
            {
                if (candidate.IsAlarmRaised || !candidate.CanRaiseAlarm())
                    continue;
                candidate.IsAlarmRaised = true;
                candidate.State = AbandonedObjectState.Alert;
                found.Add(candidate);
            }

            if (!string.IsNullOrEmpty(_settings.DebugImagesFolder))
                DetectionImageWriter.DrawDetections(image, labels, regions, _frameNumber, _settings.DebugImagesFolder);
        }
        finally
        {
            handle.Free();
        }
        return found;
    }

    private void Follow(List<ObjectRegion> regions, int width, int height, SafeMask mask, DateTime time)
    {
        var seen = new HashSet<TrackedAbandonedObject>();
        foreach (var region in regions)
        {
            var rect = new System.Windows.Rect(region.Location, region.Size);
            if (!AbandonedObjectUtils.IsSizeWithin(rect, _settings.MinObjectSize, _settings.MaxObjectSize)
                || !AbandonedObjectUtils.IsObjBelongsToZone(rect, width, height, mask, _settings.Zone))
                continue;
            var candidate = _candidates.Find(c => !seen.Contains(c) && AbandonedObjectUtils.IsOverlapping(c.Position, rect));
            if (candidate == null)
            {
                candidate = new TrackedAbandonedObject(rect, time, Guid.Empty, time) { Analyzer = _factory.CreateAlarmSettings(_settings) };
                _candidates.Add(candidate);
            }
            seen.Add(candidate);
        }

        foreach (var candidate in _candidates)
        {
            bool detected = seen.Contains(candidate);
            candidate.UpdateProbWeight(detected);
            candidate.ApplyObjectEvent(new ObjectEvent(detected, time));
        }
        _candidates.RemoveAll(c => !c.HasConfidence);
    }

    private static byte[] ToGrey(ImageData image)
    {
        int bytesPerPixel = image.BitsPerPixel / 8;
        var grey = new byte[image.Width * image.Height];
        for (int y = 0; y < image.Height; y++)
        {
            int row = y * image.Stride;
            for (int x = 0; x < image.Width; x++)
            {
                int p = row + x * bytesPerPixel;
                grey[y * image.Width + x] = bytesPerPixel >= 3
                    ? (byte)((image.Data[p] * 29 + image.Data[p + 1] * 150 + image.Data[p + 2] * 77) >> 8)
                    : image.Data[p];
            }
        }
        return grey;
    }

    /// <summary>The 4-connected regions of the mask, with each pixel's region number (from 1) in labels.</summary>
    private static List<ObjectRegion> FindRegions(byte[] mask, int width, int height, out int[] labels)
    {
        labels = new int[mask.Length];
        var regions = new List<ObjectRegion>();
        var stack = new Stack<int>();
        for (int start = 0; start < mask.Length; start++)
        {
            if (mask[start] == 0 || labels[start] != 0)
                continue;
            int label = regions.Count + 1;
            int minX = width, minY = height, maxX = -1, maxY = -1;
            labels[start] = label;
            stack.Push(start);
            while (stack.Count > 0)
            {
                int i = stack.Pop(), x = i % width, y = i / width;
                minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                foreach (int n in new[] { x > 0 ? i - 1 : -1, x < width - 1 ? i + 1 : -1, y > 0 ? i - width : -1, y < height - 1 ? i + width : -1 })
                {
                    if (n >= 0 && mask[n] != 0 && labels[n] == 0)
                    {
                        labels[n] = label;
                        stack.Push(n);
                    }
                }
            }
            regions.Add(new ObjectRegion
            {
                Location = new System.Windows.Point((double)minX / width, (double)minY / height),
                Size = new System.Windows.Size((double)(maxX - minX + 1) / width, (double)(maxY - minY + 1) / height)
            });
        }
        return regions;
    }

    public void Dispose()
    {
        _quick.Dispose();
        _middle.Dispose();
        _slow.Dispose();
    }
}
