/*
 * Declares contracts for thresholding byte data and detecting motion activity in frames.
 */
using Analysis.Bricks;

public interface IThresholdFilter
{
    byte ApplyThreshold(byte[] data, double threshold);
}

public interface IMotionDetector
{
    HeatMaps.Logic.MotionActivity<double> DetectMotion(FrameData frame);
}
