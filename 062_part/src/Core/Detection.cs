using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.Classifier;

/// <summary>
/// An object found on a frame, in pixels of the frame that was searched.
/// </summary>
public class Detection
{
    public double X;
    public double Y;
    public double Width;
    public double Height;
    public double Scale;
    public int ObjectClass;
    public double ClassificationScore;

    /// <summary>
    /// Where the classifier tested the window that found it (filled by the tree classifier's detectors).
    /// </summary>
    public List<FeaturePoint> FeaturePoints;
}

public class HumanDetection : Detection
{
    public HumanDetection(Rect rect, double scale, int objectClass, double classificationScore)
    {
        X = rect.X;
        Y = rect.Y;
        Width = rect.Width;
        Height = rect.Height;
        Scale = scale;
        ObjectClass = objectClass;
        ClassificationScore = classificationScore;
    }

    /// <summary>
    /// Whether the detection's additional data (features, tracking) are filled in.
    /// </summary>
    public bool AreDateFilled { get; set; }
}

public interface IHumanDetector
{
    void Configure(DetectorSettings info);

    List<Detection> Detect(ImageData sourceImage, MotionMap motionMap, out ImageData scaledImage);
}
