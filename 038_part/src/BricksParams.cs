using Analysis.Bricks;

// Parameter records of the detection stages, as AnalysisParamsFactory and AlarmParamsBuilder fill
// them from the settings (written from those callers; the detector reads the ones it uses).

struct SensitivityOptions
{
}

class SensitivityLevel
{
    /// <summary>Sensitivity weight in [0, 1] (see AbandonedObjectUtils.GetSensitivityWeight).</summary>
    public float SuspicTreshold;
    public SensitivityOptions LowResYOLO;
}

class ThresholdParams
{
    public int YoloNoMoreThat;
    public SensitivityLevel SharedSettings;
}

class DetectionParams
{
    public ThresholdParams Yolo;
    /// <summary>Memory of the slowest background model, in its updates.</summary>
    public float BlurSize;
    public float ConstBlurSize;
}

class ObjectSize
{
    public float Width;
    public float Height;
}

class MotionAnalysisParams
{
    public ThresholdParams YoloOptions;
    public ObjectSize ObjectSize;
    public ObjectSize MaxObjectSize;
    public double TimeSec;
    public float BlurScale;
    /// <summary>Least difference of two backgrounds, as a fraction of the brightness range, that marks a change of the scene.</summary>
    public float DiffThreshold;
    public SODMotionAnalyseMode Mode;
}

class ApproximationParams
{
    public SensitivityLevel SharedSettings;
    public ApproximationMode Mode;
}

class SODSimpleSettings
{
    public SensitivityLevel SharedSettings;
    public ShapeMatchingMethod Method;
}

class ComparisonParams
{
    public ComparisonMethod ComparisonMethod;
}

class BackgroundParams
{
    public float maxChannelCosDistance;
    public float minVarColor;
    public float minVarColorFacadeOrNoise;
    public float minVarianceForRemoving;
    public float minVarSurroundingInsteadOfMaxForRemoving;
}

class TrackingParams
{
    public int Size;
    public int Weight;
    public int VarShiftSize;
    public double Threshold;
    public double NotAbsThreshold;
    public double MadColorThreshold;
    public double NotAbsLess;
}

static class Interpolator
{
    /// <summary>a at t = 0, b at t = 1, on the line between them.</summary>
    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
}
