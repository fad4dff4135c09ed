/*
 * Thin tracker facade over the Analyzers list. Frame processing and object tracking are forwarded
 * to internal overloads, and the first analyzer supplies the object index and minimum height. Both
 * values fall back to 0 when no analyzers exist.
 */
using System.Collections.Generic;
using System.Drawing;

public class ObjectTracker : IBaseTracker
{

    public void ProcessFrame(FrameData frame, string source)
    {
        ProcessFrameInternal(frame,source);
    }

    public bool HasTrackedObjects
    {
        get
        {
            return Analyzers != null && Analyzers.Count != 0;
        }
    }
    public int FirstIndex
    {
        get
        {
            // This guard keeps Analyzers[0] from being read when the list is null or empty, in
            // which case the result is 0.
            if (!HasTrackedObjects)
                return 0;
            else
                return Analyzers[0].ObjectIndex;
        }
    }
    public double MinObjHeight
    {
        get
        {
            if (!HasTrackedObjects)
                return 0;
            else
                return Analyzers[0].GetObjectHeight();
        }
    }

    public List<TrackedObject> TrackObjects(Gardalor.ImageData image, int width, int height, List<Rectangle> regions, int frameIndex, TrackingContext context)
    {
        // The overload's output image lands here and is dropped, so callers only get the tracked
        // objects computed with the whole Analyzers list.
        Gardalor.ImageData outputImage;
        return TrackObjects(image, width, height, Analyzers, regions, frameIndex,context, out outputImage, false);
    }
}
