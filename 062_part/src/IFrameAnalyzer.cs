/*
 * Disposable analyzer contract that takes frames and detects tracked objects from an image and
 * motion map, also handing back an output image.
 */
using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.Analysis;

public interface IFrameAnalyzer : IDisposable
{
    void ProcessFrame(FrameData frame);

    List<TrackedObject> DetectMotion(ImageData image, MotionMap motionMap, out ImageData result);
}
