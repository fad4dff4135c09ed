using System;
using System.Runtime.InteropServices;

// Option records of the processors whose records the native headers of this copy do not hold.
// Each starts with the ScoredIndex key like the other option records.

/// <summary>
/// Background model: Key.Score is the learning rate of the running average (0..1), and the model
/// is Ready after LearningFrames frames.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct BackgroundSettings
{
    public ScoredIndex Key;
    public Int32 LearningFrames;
}

/// <summary>
/// Binary image operation; the absolute subtractor needs no parameter beyond the key.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct OperationType
{
    public ScoredIndex Key;
}

/// <summary>
/// Optical flow along a line; the segment and point count come with each input record.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct OpticalFlowLineInputData
{
    public ScoredIndex Key;
}

/// <summary>
/// Float image updater: Key.Score is the learning rate, and the image is Ready after
/// LearningFrames frames.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct FloatImageUpdaterOptions
{
    public ScoredIndex Key;
    public Int32 LearningFrames;
}
