using System;
using System.Collections.Generic;
using Gardalor.Analysis;

/// <summary>
/// A motion detector that runs in a native tracking engine. Each frame goes to the engine
/// (ProcessDetection), the engine's result is checked, and the motion objects of every zone are
/// read back into a MotionMap. Each object of the frame is then handed back once
/// (OnObjectRemoved, with its 1-based index in the block map) before OnFrameProcessed.
/// The engine starts on the first frame and restarts after the zones change.
/// </summary>
public abstract class NativeTrackerBase : MotionDetector
{
    private bool _started;

    public bool IsStarted
    {
        get { return _started; }
    }

    protected abstract void InitializeNative();
    protected abstract void OnStarted();
    protected abstract void ReleaseNativeHandle();
    protected abstract void OnSettingsChanged(bool b);
    protected abstract void ProcessDetection(ref DetectionInfo detectionInfo);
    protected abstract void CheckDetectorResult(ref MDResultInfo result);
    protected abstract bool GetZoneDetection(ref MDZoneDetectionInfo zoneDetection);
    protected abstract bool GetObjectInfo(ref MDObjectInfo objectInfo);
    protected abstract void OnObjectRemoved(MotionObject motionObj, int frameID);
    protected abstract void OnFrameProcessed();
    protected abstract void ReleaseZone(ref MDZoneInfo zone);
    protected abstract void FreeDetector();

    /// <summary>
    /// Runs the engine on a frame against a given background (one value a pixel).
    /// </summary>
    public abstract void ProcessImageData(byte[] bytes, int[] background);

    protected override void OnZonesChanged()
    {
        if (_started)
            Stop();
        OnSettingsChanged(true);
    }

    /// <summary>
    /// Releases the zones and the engine; the next frame starts it again.
    /// </summary>
    public unsafe void Stop()
    {
        if (!_started)
            return;
        foreach (MDZone zone in zones)
        {
            fixed (byte* map = zone.Map)
            {
                var info = new MDZoneInfo
                {
                    map = map,
                    mapWidth = zone.MapWidth,
                    mapHeight = zone.MapHeight,
                    noiseLevel = zone.NoiseLevel,
                    minObjWidth = zone.MinObjWidth,
                    minObjHeight = zone.MinObjHeight
                };
                ReleaseZone(ref info);
            }
        }
        FreeDetector();
        ReleaseNativeHandle();
        _started = false;
    }

    /// <summary>
    /// Returns null when the frame has no motion.
    /// </summary>
    public override unsafe MotionMap Detect(int width, int height, int offset, int stride, byte[] bgr24bytes, DateTime timestamp)
    {
        if (!_started)
        {
            InitializeNative();
            OnStarted();
            _started = true;
        }

        fixed (byte* frame = bgr24bytes)
        {
            var info = new DetectionInfo
            {
                width = width,
                height = height,
                bgr24stride = stride,
                timeStamp = timestamp.ToFileTime(),
                bgr24ForEachBlock = frame + offset,
                isFullDecode = isFullDecode ? 1 : 0,
                isNeedFullDecode = isNeedFullDecode ? 1 : 0,
                fullAnalyzeFPS = fullAnalyzeFPS,
                isPresentMV = isPresentMV ? 1 : 0,
                isShadowDetecting = isShadowDetecting ? 1 : 0,
                IsDrawMovingRects = IsDrawMovingRects ? 1 : 0,
                IsDebugWriting = IsDebugWriting ? 1 : 0,
                isIndependentFrame = 1
            };
            ProcessDetection(ref info);
        }

        var result = new MDResultInfo();
        CheckDetectorResult(ref result);
        isNeedFullDecode = result.IsNeedFullDecode != 0;
        isPresentMV = result.IsPresentMV != 0;

        var objects = new List<MotionObject>();
        short[,] blocks = null;
        for (int zone = 0; zone < result.mdZonesCount; zone++)
        {
            var detection = new MDZoneDetectionInfo();
            if (!GetZoneDetection(ref detection))
                break;
            for (int i = 0; i < detection.motionObjectsCount; i++)
            {
                var objectInfo = new MDObjectInfo();
                if (!GetObjectInfo(ref objectInfo) || objectInfo.motionLenght < 1)
                    continue;
                objects.Add(ToMotionObject(objectInfo));
                if (blocks == null)
                    blocks = CopyBlocks(detection.motionBlocks, objectInfo.mapWidth, objectInfo.mapHeight);
            }
        }

        for (int i = 0; i < objects.Count; i++)
            OnObjectRemoved(objects[i], i + 1);
        OnFrameProcessed();

        return blocks == null ? null : new MotionMap(blocks, objects);
    }

    private static unsafe MotionObject ToMotionObject(MDObjectInfo info)
    {
        var xs = new short[info.motionLenght];
        var ys = new short[info.motionLenght];
        for (int i = 0; i < info.motionLenght; i++)
        {
            xs[i] = info.motionX[i];
            ys[i] = info.motionY[i];
        }
        return new MotionObject(xs, ys, info.mapWidth, info.mapHeight);
    }

    private static unsafe short[,] CopyBlocks(short* source, int width, int height)
    {
        var map = new short[height, width];
        if (source != null)
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    map[y, x] = source[y * width + x];
        return map;
    }
}
